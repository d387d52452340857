/*
 * Supplies the .NET Core members the code calls that .NET Framework 4.8 lacks, so the call sites
 * stay as written. They are declared outside any namespace so every file sees them.
 */
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;

/// <summary>
/// The DPI mode AppInitializer asks for; .NET Framework has no such type.
/// </summary>
internal enum HighDpiMode
{
    SystemAware = 1
}

internal static class FrameworkExtensions
{
    extension(Environment)
    {
        public static long TickCount64 => Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000);

        /// <summary>
        /// The program's own file. Under Mono the process is the mono binary, so this is the entry
        /// assembly, or, in a host without one, a file in the application's folder.
        /// </summary>
        public static string? ProcessPath => Assembly.GetEntryAssembly()?.Location ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.FriendlyName);
    }

    extension(Array)
    {
        public static void Fill<T>(T[] array, T value)
        {
            for (int i = 0; i < array.Length; i++)
                array[i] = value;
        }
    }

    extension(File)
    {
        public static Task<string> ReadAllTextAsync(string path) => Task.Run(() => File.ReadAllText(path));
    }

    extension(RandomNumberGenerator)
    {
        /// <summary>
        /// A uniform value in [0, toExclusive), drawing again past the last whole multiple.
        /// </summary>
        public static int GetInt32(int toExclusive)
        {
            using var generator = RandomNumberGenerator.Create();
            byte[] bytes = new byte[4];
            uint limit = uint.MaxValue - uint.MaxValue % (uint)toExclusive;
            uint value;
            do
            {
                generator.GetBytes(bytes);
                value = BitConverter.ToUInt32(bytes, 0);
            } while (value >= limit);
            return (int)(value % (uint)toExclusive);
        }
    }

    extension(Application)
    {
        /// <summary>
        /// .NET Framework takes its DPI mode from the application manifest, so nothing is set here.
        /// </summary>
        public static bool SetHighDpiMode(HighDpiMode mode) => false;
    }

    public static TValue? GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key) =>
        dictionary.TryGetValue(key, out TValue value) ? value : default;

    public static string[] Split(this string text, string separator) => text.Split(new[] { separator }, StringSplitOptions.None);

    public static bool EndsWith(this string text, char value) => text.Length > 0 && text[text.Length - 1] == value;

    public static bool Contains(this string text, string value, StringComparison comparison) => text.IndexOf(value, comparison) >= 0;
}
