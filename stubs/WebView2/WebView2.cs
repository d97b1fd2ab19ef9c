// Stand-in for WebView2 (Microsoft.Web.WebView2) that renders through headless Chromium.
// The WinForms control paints Chromium's screenshot of the loaded page and hands clicks,
// double clicks, right clicks and wheel turns to the page.

using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    /// <summary>Accepted for designer compatibility; the stand-in has no creation properties.</summary>
    public class CoreWebView2CreationProperties
    {
    }

    public class WebView2 : Control, ISupportInitialize
    {
        private Color _defaultBackgroundColor = Color.White;
        private Bitmap? _picture;
        private int _clickCount;

        public WebView2()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
                | ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
            BackColor = _defaultBackgroundColor;
        }

        public bool AllowExternalDrop { get; set; } = true;

        public CoreWebView2CreationProperties? CreationProperties { get; set; }

        public double ZoomFactor { get; set; } = 1.0;

        public Color DefaultBackgroundColor
        {
            get => _defaultBackgroundColor;
            set
            {
                _defaultBackgroundColor = value;
                BackColor = value;
            }
        }

        [Browsable(false)]
        public CoreWebView2? CoreWebView2 { get; private set; }

        public async Task EnsureCoreWebView2Async(CoreWebView2Environment? environment = null)
        {
            if (CoreWebView2 == null)
            {
                CoreWebView2 = new CoreWebView2(environment ?? await CoreWebView2Environment.CreateAsync(), this);
            }
        }

        public void NavigateToString(string htmlContent) =>
            (CoreWebView2 ?? throw new InvalidOperationException("Call EnsureCoreWebView2Async first.")).NavigateToString(htmlContent);

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>Shows a new screenshot (PNG bytes); called on the UI thread.</summary>
        internal void ShowPicture(byte[] png)
        {
            using (var stream = new MemoryStream(png))
            using (Image image = Image.FromStream(stream))
            {
                _picture?.Dispose();
                _picture = new Bitmap(image);
            }

            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_picture != null)
            {
                e.Graphics.DrawImage(_picture, 0, 0, _picture.Width, _picture.Height);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            CoreWebView2?.ViewChanged();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            CoreWebView2?.ViewChanged();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
        }

        // A left click waits out the double-click time; a double click cancels it and hands on the
        // browser's click, click, dblclick sequence, so a page that delays its click handling (the
        // gallery) sees the double click as a browser would show it.
        protected override async void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button == MouseButtons.Right)
            {
                HandEvents(e, "contextmenu");
            }
            else if (e.Button == MouseButtons.Left)
            {
                int click = ++_clickCount;
                await Task.Delay(SystemInformation.DoubleClickTime);
                if (click == _clickCount)
                {
                    HandEvents(e, "click");
                }
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Button == MouseButtons.Left)
            {
                _clickCount++;
                HandEvents(e, "click", "click", "dblclick");
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            HandEvents(e, "wheel");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _picture?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>Dispatches the events at the element under the mouse, in a Chromium run of the page.</summary>
        private void HandEvents(MouseEventArgs e, params string[] types)
        {
            if (CoreWebView2 == null || !Visible)
            {
                return;
            }

            CoreWebView2.HandEvent(string.Format(
                CultureInfo.InvariantCulture,
                "(function () {{ var x = {0}, y = {1}, target = document.elementFromPoint(x, y) || document.body; "
                + "['{2}'].forEach(function (type, i) {{ var init = {{ bubbles: true, cancelable: true, view: window, "
                + "clientX: x, clientY: y, button: type === 'contextmenu' ? 2 : 0, detail: Math.min(i + 1, 2), deltaY: {3} }}; "
                + "target.dispatchEvent(type === 'wheel' ? new WheelEvent(type, init) : new MouseEvent(type, init)); }}); }})();",
                e.X,
                e.Y,
                string.Join("', '", types),
                -e.Delta));
        }
    }
}
