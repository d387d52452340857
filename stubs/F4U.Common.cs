/*
 * Stand-in for F4U.Common, the maker's helper library, which is not published: a log folder
 * set-up, the assembly's file version, a .wav player, a file MD5 and an HTTP file downloader.
 * Each works for real with the .NET Framework classes.
 */
using System.Media;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace F4U.Common
{
    public class LogWriter
    {
        public static LogWriter Instance { get; } = new();

        LogWriter() { }

        /// <summary>
        /// Prepares the log folder: path, or "" for a "Log" folder in the current directory. A
        /// folder that cannot be created leaves logging unprepared rather than stopping the program.
        /// </summary>
        public void Initialize(string path)
        {
            string folder = string.IsNullOrEmpty(path) ? "Log" : path;
            try
            {
                Directory.CreateDirectory(Path.GetFullPath(folder));
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }

    public static class AssemblyInfoEx
    {
        /// <summary>The assembly's file version, or its assembly version if it has none.</summary>
        public static string? GetCurrentAssemblyFileVersion(Assembly assembly)
        {
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));
            var attribute = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>();
            return attribute?.Version ?? assembly.GetName().Version?.ToString();
        }
    }

    public class WavePlayer
    {
        public string? FilePath { get; set; }

        /// <summary>
        /// Mono's SoundPlayer, given no sound device, plays nothing and retries for ever on its
        /// pool thread, so under Mono there is a device to play to only with an ALSA playback one.
        /// </summary>
        static readonly bool HasDevice = Type.GetType("Mono.Runtime") == null
            || (Directory.Exists("/dev/snd") && Directory.GetFiles("/dev/snd", "pcmC*p").Length > 0);

        /// <summary>
        /// Starts playing FilePath and returns at once. A missing or unreadable file, or no sound
        /// device, means silence: Mono's SoundPlayer would otherwise fail on a pool thread (where
        /// nothing can catch it) when it cannot open the file, so the file is read here first.
        /// </summary>
        public void Play()
        {
            try
            {
                if (!HasDevice || string.IsNullOrEmpty(FilePath) || !File.Exists(FilePath)) return;
                var player = new SoundPlayer(new MemoryStream(File.ReadAllBytes(FilePath)));
                player.Load();
                player.Play();
            }
            catch (Exception) { }
        }
    }

    public static class GeneralHash
    {
        /// <summary>Lowercase hex MD5 of the file's bytes; "" if there is no such file.</summary>
        public static string GetFileMd5(string path)
        {
            if (!File.Exists(path)) return "";
            using var md5 = MD5.Create();
            using var stream = File.OpenRead(path);
            var text = new StringBuilder(32);
            foreach (byte b in md5.ComputeHash(stream))
                text.Append(b.ToString("x2"));
            return text.ToString();
        }
    }

    /// <param name="totalBytes">The length the server announced, if any.</param>
    /// <param name="currentBytes">Bytes written so far.</param>
    /// <param name="progressPercent">0..100 when the length is known.</param>
    public delegate void DownloadProgressHandler(long? totalBytes, long currentBytes, double? progressPercent);

    /// <summary>Downloads one URL to one file, reporting progress as the bytes arrive.</summary>
    public class HttpFileDownloader : IDisposable
    {
        readonly string _url;
        readonly string _path;
        readonly HttpClient _client = new();

        public HttpFileDownloader(string url, string path)
        {
            _url = url;
            _path = path;
        }

        public event DownloadProgressHandler? ProgressChanged;

        /// <summary>
        /// Fails with HttpRequestException on an unsuccessful status, before the file is created.
        /// </summary>
        public async Task Start()
        {
            using var response = await _client.GetAsync(_url, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();
            long? total = response.Content.Headers.ContentLength;

            using var source = await response.Content.ReadAsStreamAsync();
            using var target = new FileStream(_path, FileMode.Create, FileAccess.Write, FileShare.None);
            var buffer = new byte[81920];
            long current = 0;
            int read;
            while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                await target.WriteAsync(buffer, 0, read);
                current += read;
                double? percent = total > 0 ? Math.Min(100.0, current * 100.0 / total.Value) : null;
                ProgressChanged?.Invoke(total, current, percent);
            }
        }

        public void Dispose() => _client.Dispose();
    }
}
