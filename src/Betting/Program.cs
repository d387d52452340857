/*
 * Loads config and settings and saves config on exit. It points the client at BaseUrl plus
 * AppName, scans a folder and starts logging. It then applies the MaterialSkin theme and WinForms
 * settings before MainForm runs.
 */
using F4U.Common;
using LuckyAuth;
using GarriTro.Config;
using GarriTro.Forms;
using MaterialSkin;

namespace Betting;

internal static class Program
{
    const string BaseUrl = "http://service.example/";
    public const string AppName = "garritro";

    [STAThread]
    static void Main()
    {
        Initialize();
        ApplyTheme();
        AppInitializer.ConfigureApplication();
        Application.Run(new MainForm());
    }

    static void Initialize()
    {
        AppConfig.Load("");
        AppSetting.Load("");
        // The ?. skips the save if no AppConfig instance exists at exit.
        Application.ApplicationExit += (sender, e) => AppConfig.Instance?.Save("");
        AppClient.Instance.MainUrl = MainUrl;
        Ledger.ScanFolder("");
        LogWriter.Instance.Initialize("");
    }

    static void ApplyTheme()
    {
        MaterialSkinManager skinManager = MaterialSkinManager.Instance;
        skinManager.Theme = MaterialSkinManager.Themes.LIGHT;
        skinManager.ColorScheme = new ColorScheme(Primary.Cyan800, Primary.Cyan900, Primary.Cyan500, Accent.Pink200, TextShade.WHITE);
    }

    /// <summary>
    /// AppName is appended directly, so BaseUrl must end with a slash.
    /// </summary>
    static string MainUrl => BaseUrl + AppName;

    public static string GetDownloadUrl()
    {
        return BaseUrl + "download";
    }
}
