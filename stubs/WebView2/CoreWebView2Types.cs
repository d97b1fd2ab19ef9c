// Stand-in for WebView2 (Microsoft.Web.WebView2) that renders through headless Chromium.
// The small Core types: environment, print settings, event arguments and enums.

using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Web.WebView2.Core
{
    public enum CoreWebView2PrintOrientation
    {
        Portrait,
        Landscape
    }

    public enum CoreWebView2HostResourceAccessKind
    {
        Deny,
        Allow,
        DenyCors
    }

    public enum CoreWebView2CapturePreviewImageFormat
    {
        Png,
        Jpeg
    }

    /// <summary>Accepted for signature compatibility; the stand-in has no options.</summary>
    public class CoreWebView2EnvironmentOptions
    {
    }

    public class CoreWebView2Environment
    {
        private CoreWebView2Environment(string userDataFolder) => UserDataFolder = userDataFolder;

        /// <summary>Every Chromium run gets a fresh folder below this one.</summary>
        internal string UserDataFolder { get; }

        /// <summary>The browser folder and options are ignored: /usr/bin/chromium is used.</summary>
        public static Task<CoreWebView2Environment> CreateAsync(
            string? browserExecutableFolder = null, string? userDataFolder = null, CoreWebView2EnvironmentOptions? options = null)
        {
            string folder = Path.GetFullPath(userDataFolder ?? Path.Combine(Path.GetTempPath(), "WebView2"));
            Directory.CreateDirectory(folder);
            return Task.FromResult(new CoreWebView2Environment(folder));
        }

        public CoreWebView2PrintSettings CreatePrintSettings() => new CoreWebView2PrintSettings();
    }

    public class CoreWebView2PrintSettings
    {
        public CoreWebView2PrintOrientation Orientation { get; set; }

        /// <summary>Not honoured: Chromium's --print-to-pdf always prints backgrounds.</summary>
        public bool ShouldPrintBackgrounds { get; set; }

        public bool ShouldPrintHeaderAndFooter { get; set; }

        /// <summary>Not honoured: the whole document is printed.</summary>
        public string PageRanges { get; set; } = "";
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        internal CoreWebView2NavigationCompletedEventArgs(bool isSuccess) => IsSuccess = isSuccess;

        /// <summary>False when the navigated file did not exist.</summary>
        public bool IsSuccess { get; }
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
        private readonly string _message;

        internal CoreWebView2WebMessageReceivedEventArgs(string message) => _message = message;

        public string TryGetWebMessageAsString() => _message;
    }
}
