/*
 * Stand-in for the WebView2 browser control, whose real package needs the Windows Edge browser
 * runtime. It renders nothing: starting the core always succeeds, the page address and the scripts
 * handed to it are kept (ExecutedScripts) so they can be checked, and every script answers "null".
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.Core
{
    /// <summary>The browser core; this one has nothing in it.</summary>
    public class CoreWebView2
    {
        internal CoreWebView2() { }
    }

    public class CoreWebView2Environment
    {
    }

    public class CoreWebView2ControllerOptions
    {
    }

    public class CoreWebView2InitializationCompletedEventArgs : EventArgs
    {
        public CoreWebView2InitializationCompletedEventArgs(bool isSuccess) => IsSuccess = isSuccess;

        public bool IsSuccess { get; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        public CoreWebView2NavigationCompletedEventArgs(bool isSuccess) => IsSuccess = isSuccess;

        public bool IsSuccess { get; }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties
    {
    }

    public class WebView2 : Control, ISupportInitialize
    {
        Task? _initialization;
        Uri? _source;
        readonly List<string> _executedScripts = new();

        public bool AllowExternalDrop { get; set; }
        public CoreWebView2CreationProperties? CreationProperties { get; set; }
        public Color DefaultBackgroundColor { get; set; } = Color.White;
        public double ZoomFactor { get; set; } = 1d;

        /// <summary>Null until EnsureCoreWebView2Async has completed.</summary>
        public CoreWebView2? CoreWebView2 { get; private set; }

        /// <summary>Every script passed to ExecuteScriptAsync, oldest first.</summary>
        public IReadOnlyList<string> ExecutedScripts => _executedScripts;

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs>? CoreWebView2InitializationCompleted;
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs>? NavigationCompleted;

        /// <summary>
        /// Starts the core. It completes later (on the caller's synchronization context, if any),
        /// so a handler subscribed right after this call still gets the success event.
        /// </summary>
        public Task EnsureCoreWebView2Async(CoreWebView2Environment? environment = null, CoreWebView2ControllerOptions? controllerOptions = null)
            => _initialization ??= InitializeCore();

        async Task InitializeCore()
        {
            await Task.Yield();
            CoreWebView2 = new CoreWebView2();
            CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs(true));
        }

        /// <summary>
        /// The page shown. Once the core has started, setting it raises NavigationCompleted later,
        /// successful only for a local file that exists (nothing is fetched from a network).
        /// </summary>
        public Uri? Source
        {
            get => _source;
            set
            {
                _source = value;
                if (CoreWebView2 != null && value != null) RaiseNavigationCompleted(value);
            }
        }

        async void RaiseNavigationCompleted(Uri uri)
        {
            await Task.Yield();
            bool found = uri.IsFile && File.Exists(uri.LocalPath);
            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(found));
        }

        /// <summary>Keeps the script and answers "null", the JSON of an undefined result.</summary>
        public Task<string> ExecuteScriptAsync(string script)
        {
            if (CoreWebView2 == null)
                throw new InvalidOperationException("The browser core has not been started.");
            _executedScripts.Add(script);
            return Task.FromResult("null");
        }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }
    }
}
