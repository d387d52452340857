/*
 * Stand-in for LuckyAuth, the maker's licence and update server client, which is not published
 * and whose server is not ours to call. This stand-in ALWAYS refuses: it contacts no network
 * address, and every login and version query answers ServerUnreachable. No key, account, setting,
 * date or environment variable makes it succeed.
 */
namespace LuckyAuth
{
    /// <summary>Answers of the licence server; the numbers are the ones LoginForm tells apart.</summary>
    public enum AppErrorCode
    {
        ServerError = -2,
        ServerUnreachable = -1,
        UnknownAccount = 0,
        Success = 1,
        WrongPassword = 2,
        Expired = 3,
        Blocked = 4,
        AlreadyInUse = 5,
    }

    public class AppClient
    {
        public static AppClient Instance { get; } = new();

        AppClient() { }

        /// <summary>Kept only; nothing is ever sent there.</summary>
        public string MainUrl { get; set; } = "";

        public Task<AppErrorCode> LoginAsync(string id, string password, bool force)
            => Task.FromResult(AppErrorCode.ServerUnreachable);

        /// <summary>The latest version and its files' hashes; always refused, with neither.</summary>
        public Task<(AppErrorCode, string?, Dictionary<string, string>?)> GetVerionAsync()
            => Task.FromResult<(AppErrorCode, string?, Dictionary<string, string>?)>((AppErrorCode.ServerUnreachable, null, null));

        /// <summary>Nothing to end, since no login ever succeeds.</summary>
        public void Logout() { }
    }
}
