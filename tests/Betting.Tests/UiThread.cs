/*
 * Test helper: runs WinForms work, one body at a time, on one long-lived STA thread with a message
 * loop; one, as Mono's WindowsFormsSynchronizationContext posts via a control made on the first
 * thread to use it, so a second UI thread never gets its awaits back.
 */
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Betting.Tests;

internal static class UiThread
{
    static readonly Lazy<SynchronizationContext> Context = new(() =>
    {
        var ready = new TaskCompletionSource<SynchronizationContext>();
        var thread = new Thread(() =>
        {
            var context = new WindowsFormsSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(context);
            ready.SetResult(context);
            Application.Run();
        }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return ready.Task.Result;
    });
    static readonly SemaphoreSlim Turn = new(1, 1);

    // Runs body on the UI thread and rethrows its exception; TimeoutException rather than a hang.
    public static void Run(Func<Task> body, TimeSpan timeout)
    {
        var end = DateTime.UtcNow + timeout;
        if (!Turn.Wait(timeout)) throw new TimeoutException("The UI thread stayed busy.");
        try
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Context.Value.Post(async _ =>
            {
                try { await body(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            }, null);
            var left = end - DateTime.UtcNow;
            if (left < TimeSpan.Zero || !done.Task.Wait(left))
                throw new TimeoutException($"The UI work did not end within {timeout}.");
        }
        catch (AggregateException e) when (e.InnerExceptions.Count == 1)
        {
            ExceptionDispatchInfo.Capture(e.InnerException!).Throw();
        }
        finally
        {
            Turn.Release();
        }
    }

    // On the UI thread: waits, letting the loop run, until condition holds; false on timeout.
    public static async Task<bool> Until(Func<bool> condition, TimeSpan timeout)
    {
        var end = DateTime.UtcNow + timeout;
        while (!condition())
        {
            if (DateTime.UtcNow > end) return false;
            await Task.Delay(20);
        }
        return true;
    }
}
