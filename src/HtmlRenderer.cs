using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;

namespace sytevik
{
    /// <summary>
    /// Builds the HTML for the measuring page, the paged chat view and the media gallery. One
    /// stylesheet serves all three, so a height measured on the first holds on the second.
    /// </summary>
    public static class HtmlRenderer
    {
        private const string MediaBaseUrl = "https://appassets.example/media/";

        private static readonly string Css = @"
html, body { margin: 0; height: 100%; overflow: hidden; background: #efeae2; }
body { font: 14px/1.4 'Segoe UI', Arial, sans-serif; color: #111b21; }
.page, .gallery { position: absolute; top: 30px; left: " + PageLayoutEngine.SidePadding + @"px; right: " + PageLayoutEngine.SidePadding + @"px;
    height: calc(100vh - " + PageLayoutEngine.ReservedHeight + @"px); min-height: " + PageLayoutEngine.MinColumnHeight + @"px;
    display: grid; column-gap: " + PageLayoutEngine.ColumnGap + @"px; overflow: hidden; }
.column { display: flex; flex-direction: column; gap: 8px; min-width: 0; overflow: hidden; }
.item { display: flow-root; flex: none; box-sizing: border-box; }
.bubble { box-sizing: border-box; width: fit-content; max-width: 88%; padding: 6px 9px; border-radius: 8px;
    background: #fff; box-shadow: 0 1px 1px rgba(0,0,0,.15); overflow-wrap: anywhere; }
.bubble.has-media { width: 88%; }
.bubble.mine { margin-left: auto; background: #d9fdd3; }
.bubble.system { margin: 0 auto; background: #fff5c4; text-align: center; font-size: 12px; }
.sender { font-weight: 600; color: #1f7aa8; }
.time { font-size: 11px; color: #667781; text-align: right; }
.media-item { margin: 4px 0; cursor: pointer; }
.media-item img, .media-item video { display: block; width: 100%; height: 160px; object-fit: cover; border-radius: 6px; background: #ccc; }
.media-item audio { display: block; width: 100%; height: 40px; }
.media-file { white-space: nowrap; overflow: hidden; text-overflow: ellipsis; }
mark { background: #ffd43b; color: inherit; }
.jump-highlight { outline: 3px solid #f08c00; outline-offset: 2px; background: #fff0c2 !important; }
.gallery { grid-auto-rows: " + PageLayoutEngine.MediaTileHeight + @"px; row-gap: " + PageLayoutEngine.ColumnGap + @"px; align-content: start; }
.tile { box-sizing: border-box; height: " + PageLayoutEngine.MediaTileHeight + @"px; margin: 0; padding: 6px; overflow: hidden;
    background: #fff; border-radius: 8px; box-shadow: 0 1px 2px rgba(0,0,0,.2); }
.tile.mine { background: #d9fdd3; }
.tile .thumb { height: " + (PageLayoutEngine.MediaTileHeight - 50) + @"px; display: flex; flex-direction: column; justify-content: center; align-items: center; overflow: hidden; }
.tile .thumb img, .tile .thumb video { height: 100%; }
.tile .icon { font-size: 40px; }
.tile .media-file { max-width: 100%; }
.caption { height: 38px; font-size: 12px; line-height: 19px; white-space: nowrap; overflow: hidden; text-overflow: ellipsis; }
.ctx-menu { display: none; position: fixed; z-index: 10; min-width: 170px; padding: 4px 0; background: #fff;
    border: 1px solid #bbb; border-radius: 6px; box-shadow: 0 4px 12px rgba(0,0,0,.25); }
.ctx-entry { padding: 6px 14px; cursor: pointer; }
.ctx-entry:hover { background: #e7f0ff; }
";

        // Shared by the chat page and the gallery; paths and ids are read from data- attributes.
        private const string Script = @"
(function () {
    var menu = document.getElementById('ctx-menu'), gallery = document.body.classList.contains('gallery-page');
    var timer = null, wheelAt = 0;
    function post(m) { if (window.chrome && window.chrome.webview) window.chrome.webview.postMessage(m); }
    function find(e, sel) { return e.target && e.target.closest ? e.target.closest(sel) : null; }
    function hide() { menu.style.display = 'none'; }
    document.addEventListener('click', function (e) {
        var entry = find(e, '.ctx-entry');
        hide();
        if (entry) { post(entry.getAttribute('data-cmd') + '|' + menu.getAttribute('data-' + entry.getAttribute('data-arg'))); return; }
        var m = find(e, '.media-item');
        if (!m) return;
        if (!gallery) { post('open-file|' + m.getAttribute('data-path')); return; }
        clearTimeout(timer);
        timer = setTimeout(function () { post('open-message|' + m.getAttribute('data-id')); }, 250);
    });
    document.addEventListener('dblclick', function (e) {
        var m = find(e, '.media-item');
        if (!m || !gallery) return;
        clearTimeout(timer);
        post('open-file|' + m.getAttribute('data-path'));
    });
    document.addEventListener('contextmenu', function (e) {
        var m = find(e, '.media-item');
        hide();
        if (!m) return;
        e.preventDefault();
        menu.setAttribute('data-path', m.getAttribute('data-path'));
        menu.setAttribute('data-id', m.getAttribute('data-id'));
        menu.style.display = 'block';
        menu.style.left = Math.max(0, Math.min(e.clientX, window.innerWidth - menu.offsetWidth - 4)) + 'px';
        menu.style.top = Math.max(0, Math.min(e.clientY, window.innerHeight - menu.offsetHeight - 4)) + 'px';
    });
    document.addEventListener('wheel', function (e) {
        if (!e.deltaY || Date.now() - wheelAt < 300) return;
        wheelAt = Date.now();
        post(e.deltaY > 0 ? 'page-next' : 'page-prev');
    });
})();
";

        public static string BuildMeasurementHtml(List<ChatMessage> messages, int columnWidth)
        {
            var sb = Begin("");
            foreach (var message in messages ?? new List<ChatMessage>())
            {
                sb.Append("<div class=\"item measure-item\" data-id=\"").Append(Encode(message.MessageId))
                  .Append("\" style=\"width:").Append(columnWidth).Append("px\">");
                AppendBubble(sb, message, message.Text, true, true, true, null, "");
                sb.Append("</div>\n");
            }

            return sb.Append("</body></html>").ToString();
        }

        public static string RenderPagedMessageLayout(PageLayoutEngine.LayoutPage page, string searchText, int columnCount, string viewModeCssClass)
        {
            var columns = page?.Columns ?? new List<PageLayoutEngine.LayoutColumn>();
            int count = Math.Max(Math.Max(1, columnCount), columns.Count);
            string search = (searchText ?? "").Trim();

            var sb = Begin("chat-page " + viewModeCssClass);
            sb.Append("<div class=\"page\" style=\"grid-template-columns:repeat(").Append(count).Append(",minmax(0,1fr))\">\n");
            for (int i = 0; i < count; i++)
            {
                sb.Append("<div class=\"column\">");
                if (i < columns.Count)
                {
                    foreach (var item in columns[i].Items)
                    {
                        if (item?.SourceMessage == null)
                            continue;

                        string text = item.IsContinuation ? ">>> " + item.DisplayText : item.DisplayText;
                        sb.Append("<div class=\"item\" data-segment=\"").Append(Encode(item.SegmentId)).Append("\">");
                        AppendBubble(sb, item.SourceMessage, text, item.ShowSender, item.ShowMedia, item.ShowTimestamp,
                            item.IsContinuation ? null : item.SourceMessage.MessageId, search);
                        sb.Append("</div>");
                    }
                }

                sb.Append("</div>\n");
            }

            sb.Append("</div>\n");
            return End(sb);
        }

        public static string RenderMediaGallery(List<ChatMedia> items, string filterName, int columnCount, string viewModeCssClass)
        {
            var sb = Begin("gallery-page " + viewModeCssClass);
            sb.Append("<div class=\"gallery\" data-filter=\"").Append(Encode(filterName))
              .Append("\" style=\"grid-template-columns:repeat(").Append(Math.Max(1, columnCount)).Append(",minmax(0,1fr))\">\n");
            foreach (var media in items ?? new List<ChatMedia>())
            {
                sb.Append("<div class=\"tile media-item").Append(media.IsMine ? " mine" : "").Append("\"");
                AppendMediaData(sb, media, media.MessageId);
                sb.Append("><div class=\"thumb\">");
                string kind = KindOf(media);
                if (kind == "audio")
                    sb.Append("<div class=\"icon\">&#127925;</div>");
                else if (kind == "file")
                    sb.Append("<div class=\"icon\">&#128196;</div>");
                AppendMediaContent(sb, media, kind);
                sb.Append("</div><div class=\"caption\"><div class=\"tile-sender\">").Append(Encode(media.Sender))
                  .Append("</div><div class=\"tile-time\">").Append(FormatTime(media.Timestamp)).Append("</div></div></div>\n");
            }

            sb.Append("</div>\n");
            return End(sb);
        }

        private static StringBuilder Begin(string bodyClass)
        {
            var sb = new StringBuilder();
            sb.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><style>").Append(Css).Append("</style></head>\n");
            return sb.Append("<body class=\"").Append(Encode(bodyClass.Trim())).Append("\">\n");
        }

        private static string End(StringBuilder sb)
        {
            sb.Append("<div id=\"ctx-menu\" class=\"ctx-menu\">");
            AppendMenuEntry(sb, "context-open", "path", "context.open");
            AppendMenuEntry(sb, "context-copy-media", "path", "context.copy");
            AppendMenuEntry(sb, "context-save-media", "path", "context.saveAs");
            AppendMenuEntry(sb, "context-go-to-chat", "id", "context.goToChat");
            sb.Append("</div>\n<script>").Append(Script).Append("</script>\n</body></html>");
            return sb.ToString();
        }

        private static void AppendMenuEntry(StringBuilder sb, string command, string argument, string labelKey)
        {
            sb.Append("<div class=\"ctx-entry\" data-cmd=\"").Append(command).Append("\" data-arg=\"").Append(argument).Append("\">")
              .Append(Encode(LocalizationManager.T(labelKey))).Append("</div>");
        }

        private static void AppendBubble(StringBuilder sb, ChatMessage message, string? text, bool showSender, bool showMedia,
            bool showTime, string? elementId, string search)
        {
            bool hasMedia = showMedia && message.MediaItems != null && message.MediaItems.Count > 0;
            string kind = message.IsSystemMessage ? "system" : message.IsMine ? "mine" : "other";
            sb.Append("<div class=\"bubble ").Append(kind).Append(hasMedia ? " has-media" : "").Append("\"");
            if (!string.IsNullOrEmpty(elementId))
                sb.Append(" id=\"").Append(Encode(elementId)).Append("\"");
            sb.Append(">");

            if (showSender && !message.IsSystemMessage && !string.IsNullOrWhiteSpace(message.Sender))
                sb.Append("<div class=\"sender\">").Append(Mark(message.Sender, search)).Append("</div>");

            if (!string.IsNullOrEmpty(text))
                sb.Append("<div class=\"text\">").Append(Mark(text, search)).Append("</div>");

            if (hasMedia)
            {
                foreach (var media in message.MediaItems)
                {
                    sb.Append("<div class=\"media-item\"");
                    AppendMediaData(sb, media, message.MessageId);
                    sb.Append(">");
                    AppendMediaContent(sb, media, KindOf(media));
                    sb.Append("</div>");
                }
            }

            if (showTime && message.Timestamp.HasValue)
                sb.Append("<div class=\"time\">").Append(FormatTime(message.Timestamp)).Append("</div>");

            sb.Append("</div>");
        }

        private static void AppendMediaData(StringBuilder sb, ChatMedia media, string? messageId)
        {
            sb.Append(" data-path=\"").Append(Encode(media.FullPath)).Append("\" data-id=\"").Append(Encode(messageId ?? media.MessageId)).Append("\"");
        }

        private static void AppendMediaContent(StringBuilder sb, ChatMedia media, string kind)
        {
            string url = Encode(MediaBaseUrl + Uri.EscapeDataString(media.FileName ?? ""));
            if (kind == "image")
                sb.Append("<img src=\"").Append(url).Append("\" alt=\"").Append(Encode(media.FileName)).Append("\" loading=\"lazy\">");
            else if (kind == "video")
                sb.Append("<video controls preload=\"metadata\" src=\"").Append(url).Append("\"></video>");
            else if (kind == "audio")
                sb.Append("<audio controls preload=\"none\" src=\"").Append(url).Append("\"></audio>");
            else
                sb.Append("<div class=\"media-file\">&#128196; ").Append(Encode(media.FileName)).Append("</div>");
        }

        // The parser sets MediaType from the file name: image, video, audio or document.
        private static string KindOf(ChatMedia media)
        {
            string type = (media.MediaType ?? "").ToLowerInvariant();
            return type == "image" || type == "video" || type == "audio" ? type : "file";
        }

        private static string FormatTime(DateTime? time)
        {
            return time.HasValue ? time.Value.ToString("dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture) : "";
        }

        // Encodes the text and wraps each case-insensitive hit of search in <mark>, so entities stay whole.
        private static string Mark(string? text, string search)
        {
            text ??= "";
            var sb = new StringBuilder();
            int pos = 0;
            int hit;
            while (search.Length > 0 && (hit = text.IndexOf(search, pos, StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                sb.Append(EncodeLines(text.Substring(pos, hit - pos)))
                  .Append("<mark>").Append(EncodeLines(text.Substring(hit, search.Length))).Append("</mark>");
                pos = hit + search.Length;
            }

            return sb.Append(EncodeLines(text.Substring(pos))).ToString();
        }

        private static string EncodeLines(string text)
        {
            return Encode(text).Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "<br>");
        }

        private static string Encode(string? text)
        {
            return WebUtility.HtmlEncode(text ?? "");
        }
    }
}
