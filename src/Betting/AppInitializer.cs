/*
 * Sets process-wide WinForms rendering and DPI modes, called before Application.Run creates
 * MainForm.
 */
namespace Betting;

internal static class AppInitializer
{
    public static void ConfigureApplication()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
    }
}
