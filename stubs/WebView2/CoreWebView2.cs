// Stand-in for WebView2 (Microsoft.Web.WebView2) that renders through headless Chromium.
// CoreWebView2 keeps the loaded page and the scripts/events applied to it since the last
// navigation, and replays them in every Chromium run of that page (screenshot, dump-dom, pdf).

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using WebView2Control = Microsoft.Web.WebView2.WinForms.WebView2;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        private const string BlankPage = "<!DOCTYPE html><html><head></head><body></body></html>";

        private readonly WebView2Control _owner;
        private readonly Dictionary<string, string> _hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> _replays = new List<string>();
        private string _page = BlankPage;
        private int _navCount;
        private int _shotCount;
        private Size _shotSize;
        private Task<byte[]?>? _shot;

        internal CoreWebView2(CoreWebView2Environment environment, WebView2Control owner)
        {
            Environment = environment;
            _owner = owner;
        }

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs>? NavigationCompleted;

        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs>? WebMessageReceived;

        public CoreWebView2Environment Environment { get; }

        public void SetVirtualHostNameToFolderMapping(string hostName, string folderPath, CoreWebView2HostResourceAccessKind accessKind) =>
            _hosts[hostName] = Path.GetFullPath(folderPath).TrimEnd('/', '\\');

        /// <summary>Loads https://mapped-host/path (the query is ignored).</summary>
        public void Navigate(string uri)
        {
            string? file = null;
            if (Uri.TryCreate(uri, UriKind.Absolute, out Uri? parsed) && _hosts.TryGetValue(parsed.Host, out string? folder))
            {
                file = Path.Combine(folder, Uri.UnescapeDataString(parsed.AbsolutePath).TrimStart('/'));
            }

            if (file == null || !File.Exists(file))
            {
                Load(BlankPage, false);
                return;
            }

            // The page itself is handed over from another folder: a <base> keeps its relative URLs.
            string baseUrl = new Uri(Path.GetDirectoryName(Path.GetFullPath(file)) + "/").AbsoluteUri;
            Load(Chromium.InsertAtHeadStart(File.ReadAllText(file), "<base href=\"" + baseUrl + "\">"), true);
        }

        public void NavigateToString(string htmlContent) => Load(htmlContent, true);

        /// <summary>Runs the script in the loaded page; returns the JSON of its completion value.</summary>
        public async Task<string> ExecuteScriptAsync(string javaScript)
        {
            string html = Compose(javaScript, true, "");
            AddReplay(javaScript);
            string[]? values = await Chromium.DumpAsync(Environment.UserDataFolder, html, ViewSize());
            return values != null && values.Length > 0 ? values[0] : "null";
        }

        public async Task<bool> PrintToPdfAsync(string resultFilePath, CoreWebView2PrintSettings? printSettings = null)
        {
            CoreWebView2PrintSettings settings = printSettings ?? new CoreWebView2PrintSettings();
            // Put before the page's own CSS, so an @page rule of the page still wins.
            bool landscape = settings.Orientation == CoreWebView2PrintOrientation.Landscape;
            string html = Compose(null, false, landscape ? "<style>@page { size: landscape; }</style>" : "");
            string path = Path.GetFullPath(resultFilePath);
            File.Delete(path);
            return await Chromium.PrintAsync(Environment.UserDataFolder, html, path, settings.ShouldPrintHeaderAndFooter);
        }

        public async Task CapturePreviewAsync(CoreWebView2CapturePreviewImageFormat imageFormat, Stream imageStream)
        {
            if (_shot == null || _shotSize != ViewSize())
            {
                Refresh(0);
            }

            byte[] png = await LatestShotAsync() ?? throw new InvalidOperationException("Chromium produced no screenshot.");
            await imageStream.WriteAsync(png, 0, png.Length);
        }

        /// <summary>Hands a mouse event (a script dispatching it) to the page; called on the UI thread.</summary>
        internal async void HandEvent(string script)
        {
            int nav = _navCount;
            string[]? values = await Chromium.DumpAsync(Environment.UserDataFolder, Compose(script, true, ""), ViewSize());
            if (values == null || nav != _navCount)
            {
                return;
            }

            // Messages the page posts in response drive the host; an event without any changed the page.
            for (int i = 1; i < values.Length; i++)
            {
                WebMessageReceived?.Invoke(this, new CoreWebView2WebMessageReceivedEventArgs(values[i]));
            }

            if (values.Length == 1)
            {
                AddReplay(script);
            }
        }

        /// <summary>The control was resized or shown: take a new screenshot if the last one does not fit.</summary>
        internal void ViewChanged()
        {
            if (_navCount > 0 && _owner.Visible && (_shot == null || _shotSize != ViewSize()))
            {
                Refresh(250);
            }
        }

        private async void Load(string html, bool isSuccess)
        {
            foreach (KeyValuePair<string, string> host in _hosts)
            {
                string fileUrl = new Uri(host.Value + "/").AbsoluteUri.Replace("$", "$$");
                html = Regex.Replace(html, Regex.Escape("https://" + host.Key + "/"), fileUrl, RegexOptions.IgnoreCase);
            }

            int nav;
            lock (_replays)
            {
                _page = html;
                _replays.Clear();
                nav = Interlocked.Increment(ref _navCount);
            }

            // Either way the rest runs later on the caller's SynchronizationContext, never inside Navigate.
            if (_owner.Visible)
            {
                Refresh(0);
                await LatestShotAsync();
            }
            else
            {
                _shot = null;
                await Task.Yield();
            }

            if (nav == Volatile.Read(ref _navCount))
            {
                NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(isSuccess));
            }
        }

        private string Compose(string? action, bool dump, string headExtra)
        {
            lock (_replays)
            {
                return Chromium.Compose(_page, _replays, action, dump, headExtra);
            }
        }

        /// <summary>Keeps the change for later runs and shows it in a visible view.</summary>
        private void AddReplay(string script)
        {
            lock (_replays)
            {
                _replays.Add(script);
            }

            if (_owner.Visible)
            {
                Refresh(0);
            }
            else
            {
                _shot = null;
            }
        }

        private void Refresh(int delayMs)
        {
            _shotSize = ViewSize();
            _shot = ShootAsync(Interlocked.Increment(ref _shotCount), delayMs, Compose(null, false, ""), _shotSize);
        }

        private async Task<byte[]?> ShootAsync(int shot, int delayMs, string html, Size size)
        {
            await Task.Delay(delayMs);
            if (shot != Volatile.Read(ref _shotCount))
            {
                return null;
            }

            byte[]? png = await Chromium.ScreenshotAsync(Environment.UserDataFolder, html, size);
            if (png != null && shot == Volatile.Read(ref _shotCount))
            {
                _owner.ShowPicture(png);
            }

            return png;
        }

        /// <summary>Awaits the newest screenshot, following newer ones requested meanwhile.</summary>
        private async Task<byte[]?> LatestShotAsync()
        {
            Task<byte[]?>? task;
            while ((task = _shot) != null)
            {
                byte[]? png = await task;
                if (task == _shot)
                {
                    return png;
                }
            }

            return null;
        }

        private Size ViewSize() => _owner.ClientSize is Size size && size.Width > 0 && size.Height > 0 ? size : new Size(800, 600);
    }
}
