/*
 * Shared by the live-site tests: a class fixture that builds stubs/CasinoSite (once per run), starts
 * it on a free loopback port and stops it on Dispose; and the reader attachment MainForm makes.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Playwright;

namespace Betting.Tests;

/// <summary>
/// Test classes share it through IClassFixture, so each class gets its own server on its own port,
/// while the build below runs at most once per process.
/// </summary>
public sealed class CasinoSiteFixture : IDisposable
{
    static readonly object BuildGate = new();
    /// <summary>
    /// Static, so the flag and its lock hold across every fixture instance; it is set only after a
    /// successful build, so a failed build is tried again by the next fixture.
    /// </summary>
    static bool built;
    readonly Process server;
    /// <summary>
    /// Both the build's and the server's stdout and stderr collect here, and failure messages quote
    /// it.
    /// </summary>
    readonly StringBuilder output = new();

    public string Url { get; }

    public CasinoSiteFixture()
    {
        string root = AppContext.BaseDirectory;
        // Walks up from the test output folder one parent at a time; at the file system root
        // GetDirectoryName gives null, which ends the search with DirectoryNotFoundException.
        while (!Directory.Exists(Path.Combine(root, "stubs", "CasinoSite")))
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar))
                ?? throw new DirectoryNotFoundException("no stubs/CasinoSite above " + AppContext.BaseDirectory);
        string project = Path.Combine(root, "stubs", "CasinoSite");
        lock (BuildGate)
        {
            if (!built)
            {
                var build = Run(root, $"build \"{project}\" -nologo -v q --disable-build-servers");
                // The build gets 300 s; if it overruns it is killed, and the second wait lets the
                // kill take effect before ExitCode is read.
                bool done = build.WaitForExit(300_000);
                if (!done)
                    build.Kill();
                build.WaitForExit(10_000);
                if (!done || build.ExitCode != 0)
                    throw new InvalidOperationException("CasinoSite build failed:\n" + output);
                built = true;
            }
        }

        // Binding port 0 makes the system choose a free port, which is read back and released for
        // the server to bind.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = $"http://127.0.0.1:{port}/";
        server = Run(root, $"\"{Path.Combine(project, "bin", "Debug", "net10.0", "CasinoSite.dll")}\" --urls http://127.0.0.1:{port} --seed 7 --bet-seconds 5 --pause-ms 200");
        // Polls every 200 ms for up to 60 s until a TCP connect succeeds; an exited server or the
        // deadline ends it.
        for (var until = DateTime.UtcNow.AddSeconds(60); !Answers(port); Task.Delay(200).Wait())
        {
            if (server.HasExited || DateTime.UtcNow > until)
            {
                // A constructor that throws gets no Dispose call from xunit, so the server is
                // stopped here first.
                Dispose();
                throw new InvalidOperationException("CasinoSite did not answer:\n" + output);
            }
        }
    }

    Process Run(string folder, string arguments)
    {
        var info = new ProcessStartInfo("dotnet", arguments)
        {
            UseShellExecute = false, WorkingDirectory = folder,
            RedirectStandardOutput = true, RedirectStandardError = true,
        };
        // The test runner's MSBuild settings would steer the child build.
        foreach (string key in info.EnvironmentVariables.Keys.Cast<string>().ToList())
            if (key.StartsWith("MSBUILD", StringComparison.OrdinalIgnoreCase))
                info.EnvironmentVariables.Remove(key);
        var process = new Process { StartInfo = info };
        // Output and error events arrive on other threads, hence the lock around the shared
        // builder.
        DataReceivedEventHandler keep = (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.OutputDataReceived += keep;
        process.ErrorDataReceived += keep;
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return process;
    }

    static bool Answers(int port)
    {
        try
        {
            using var client = new TcpClient();
            // A connect not done within 1 s counts as not answering, and so does a refused
            // connection, caught below.
            return client.ConnectAsync(IPAddress.Loopback, port).Wait(1000) && client.Connected;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public void Dispose()
    {
        try
        {
            if (!server.HasExited)
                server.Kill();
            server.WaitForExit(10_000);
        }
        catch (InvalidOperationException) { }
        server.Dispose();
    }
}

static class Live
{
    /// <summary>
    /// MainForm.AttachPageAsync's detection, in its order, then MainForm.Attach's Session and
    /// RecordTable bound to the chosen reader.
    /// </summary>
    public static async Task<(BetModes Reader, Session Session, RecordTable Tables)> AttachAsync(IPage popup)
    {
        // TableScraper is the default reader; BaccaratScraper is tried only when no table frame
        // gives a provider and the lobby is open.
        BetModes reader = new TableScraper();
        var kind = SiteType.Value0;
        if (await TableScraper.WaitForTableFrame(popup))
            kind = await TableScraper.DetectProviderAsync(popup);
        if (kind == SiteType.Value0 && await BaccaratScraper.IsLobbyOpenAsync(popup))
        {
            reader = new BaccaratScraper();
            kind = await BaccaratScraper.DetectLayoutAsync(popup);
        }
        Assert.NotEqual(SiteType.Value0, kind);
        Assert.True(reader.AttachPage(popup, kind));
        var session = new Session();
        var tables = new RecordTable();
        session.Bind(reader);
        tables.Bind(reader);
        return (reader, session, tables);
    }

    /// <summary>Waits at most the given seconds for the task, failing with what was awaited.</summary>
    public static async Task<T> Within<T>(Task<T> task, int seconds, string what)
    {
        // WhenAny returns the delay task when it finishes first, e.g. after 20 000 ms for 20
        // seconds.
        if (await Task.WhenAny(task, Task.Delay(seconds * 1000)) != task)
            Assert.Fail($"no {what} within {seconds} s");
        return await task;
    }

    /// <summary>Polls the condition every 100 ms for at most the given seconds.</summary>
    public static async Task Until(Func<bool> condition, int seconds, string what)
    {
        // The condition is tested before each wait, so one already true returns at once; a failure
        // comes only after the deadline has passed.
        for (var until = DateTime.UtcNow.AddSeconds(seconds); !condition(); await Task.Delay(100))
            if (DateTime.UtcNow > until)
                Assert.Fail($"no {what} within {seconds} s");
    }
}
