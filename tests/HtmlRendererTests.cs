/*
 * Checks the HTML that HtmlRenderer builds for paged chat layouts, the measuring page and the
 * media gallery. It matches the markup by splitting or by regex and compares the captured pieces
 * in order. Item and RenderPage turn arrays of layout items into a LayoutPage, with one array per
 * column. They pass that page, the search text, the column count and a view class to
 * RenderPagedMessageLayout. Joining the "Current language" collection keeps these tests from
 * running in parallel with the tests that change the static language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace sytevik.Tests
{
    // Never sets CurrentLanguage: the menu labels are checked in English, the starting language.
    [Collection("Current language")]
    public class HtmlRendererTests
    {
        /// <summary>
        /// ShowSender is the inverse of continuation, so a continuation item renders without a
        /// sender div, as the first test expects.
        /// </summary>
        private static PageLayoutEngine.LayoutMessageItem Item(ChatMessage message, string segmentId, string text, bool continuation = false)
        {
            return new PageLayoutEngine.LayoutMessageItem
            {
                SourceMessage = message, SegmentId = segmentId, DisplayText = text, IsContinuation = continuation, ShowSender = !continuation
            };
        }

        /// <summary>
        /// Each params array becomes one LayoutColumn, and columns.Length is passed as the column
        /// count.
        /// </summary>
        private static string RenderPage(string search, params PageLayoutEngine.LayoutMessageItem[][] columns)
        {
            var page = new PageLayoutEngine.LayoutPage();
            foreach (var column in columns)
                page.Columns.Add(new PageLayoutEngine.LayoutColumn { Items = column.ToList() });
            return HtmlRenderer.RenderPagedMessageLayout(page, search, columns.Length, "view-normal");
        }

        [Fact]
        public void ChatPage_GivesTheFirstItemTheMessageIdAndMarksTheContinuation()
        {
            var m1 = new ChatMessage { MessageId = "m1", Sender = "Ann", Text = "First part. rest" };
            var m2 = new ChatMessage { MessageId = "m2", Sender = "Me", Text = "Hi", IsMine = true };

            // Message m1 is split over two items in the first column, and m2 fills the second
            // column.
            string html = RenderPage("", new[] { Item(m1, "m1__seg1", "First part. >>>"), Item(m1, "m1__seg2", "rest", true) },
                new[] { Item(m2, "m2", "Hi") });

            // Splitting on the item opening and skipping the leading piece leaves one string per
            // item, each starting at its data-segment value.
            var items = html.Split(new[] { "<div class=\"item\" data-segment=" }, StringSplitOptions.None).Skip(1).ToList();
            Assert.Equal(3, items.Count);
            // Only the first segment carries id="m1"; the continuation gets no id and no sender,
            // and the renderer prefixes its text with an encoded marker.
            Assert.StartsWith("\"m1__seg1\"><div class=\"bubble other\" id=\"m1\">", items[0]);
            Assert.Contains("<div class=\"sender\">Ann</div><div class=\"text\">First part. &gt;&gt;&gt;</div>", items[0]);
            Assert.StartsWith("\"m1__seg2\"><div class=\"bubble other\"><div class=\"text\">&gt;&gt;&gt; rest</div>", items[1]);
            // IsMine selects the "mine" bubble class, and others get "other".
            Assert.StartsWith("\"m2\"><div class=\"bubble mine\" id=\"m2\">", items[2]);
            // ScrollToPendingMessageIfNeeded finds the message by this id, so it must be unique.
            Assert.Single(Regex.Matches(html, "id=\"m1\""));
        }

        [Fact]
        public void ChatPage_EncodesTextAndMarksSearchHitsIgnoringCase()
        {
            // Sender and text contain markup characters, and the text contains a newline.
            var message = new ChatMessage { MessageId = "m1", Sender = "Ann <b>& Co", Text = "Hello <b>& hELLo\namp" };
            var item = new[] { Item(message, "m1", message.Text) };

            // The padded, lower-case search " hello " must still mark both "Hello" and "hELLo", so
            // it is trimmed and matched ignoring case.
            string hits = RenderPage(" hello ", item);
            Assert.Contains("<div class=\"sender\">Ann &lt;b&gt;&amp; Co</div>", hits);
            // The newline becomes <br>, and the markup characters around the marks stay encoded.
            Assert.Contains("<div class=\"text\"><mark>Hello</mark> &lt;b&gt;&amp; <mark>hELLo</mark><br>amp</div>", hits);
            Assert.DoesNotContain("<b>&", hits);

            // The search runs on the raw text, so an entity is never cut open by a mark.
            string entity = RenderPage("amp", item);
            Assert.Contains("<div class=\"text\">Hello &lt;b&gt;&amp; hELLo<br><mark>amp</mark></div>", entity);
        }

        [Fact]
        public void ChatPage_ShowsPictureFromMediaHostWithEncodedPathAndId()
        {
            // The file name holds a space and "&", and the path holds "&" and double quotes, to
            // test two different encodings.
            var media = new ChatMedia { FileName = "IMG 1&2.jpg", FullPath = "/chats/a&b/\"x\".jpg", MediaType = "image", MessageId = "m2" };
            var message = new ChatMessage { MessageId = "m2", Sender = "Me", IsMine = true, MediaItems = new List<ChatMedia> { media } };

            string html = RenderPage("", new[] { Item(message, "m2", "") });

            // A message with media gets the extra has-media class.
            Assert.Contains("<div class=\"bubble mine has-media\" id=\"m2\">", html);
            // data-path is HTML-attribute encoded (&amp;, &quot;), while the img src
            // percent-encodes the file name under the media host (space %20, "&" %26).
            Assert.Contains("<div class=\"media-item\" data-path=\"/chats/a&amp;b/&quot;x&quot;.jpg\" data-id=\"m2\">"
                + "<img src=\"https://appassets.example/media/IMG%201%262.jpg\"", html);
        }

        [Fact]
        public void ChatPage_ScriptPostsTheCommandsMainFormHandles()
        {
            string html = RenderPage("", new[] { Item(new ChatMessage { MessageId = "m1", Text = "x" }, "m1", "x") });

            // Outside the gallery a media click opens the file.
            Assert.Contains("<body class=\"chat-page view-normal\">", html);
            Assert.Contains("post('open-file|' + m.getAttribute('data-path'))", html);
            Assert.Contains("'page-next'", html);
            Assert.Contains("'page-prev'", html);
            // A menu entry posts its data-cmd, "|", and the menu's data-path or data-id.
            Assert.Contains("post(entry.getAttribute('data-cmd') + '|' + menu.getAttribute('data-' + entry.getAttribute('data-arg')))", html);
            // Captures each context entry's command, argument kind and label, and Assert.Equal
            // also checks their order.
            var entries = Regex.Matches(html, "<div class=\"ctx-entry\" data-cmd=\"([^\"]*)\" data-arg=\"([^\"]*)\">([^<]*)</div>")
                .Cast<Match>().Select(m => m.Groups[1].Value + "|" + m.Groups[2].Value + "|" + m.Groups[3].Value);
            Assert.Equal(new[]
            {
                "context-open|path|Open",
                "context-copy-media|path|Copy",
                "context-save-media|path|Save as...",
                "context-go-to-chat|id|Go to chat message"
            }, entries);
        }

        [Fact]
        public void MeasuringPage_PutsEachMessageInAMeasureItemWithIdAndColumnWidth()
        {
            // The quote in the first id checks that attribute values are encoded.
            var messages = new List<ChatMessage>
            {
                new ChatMessage { MessageId = "a\"1", Sender = "Ann", Text = "one" },
                new ChatMessage { MessageId = "b2", Sender = "Bob", Text = "two" }
            };

            // 250 is expected back as the inline width of every measure item.
            string html = HtmlRenderer.BuildMeasurementHtml(messages, 250);

            // The lazy .*? pairs each measure item with the next text div; without Singleline it
            // cannot cross a newline.
            var parts = Regex.Matches(html, "<div class=\"item measure-item\" data-id=\"([^\"]*)\" style=\"width:250px\">.*?<div class=\"text\">([^<]*)</div>")
                .Cast<Match>().Select(m => m.Groups[1].Value + "|" + m.Groups[2].Value);
            Assert.Equal(new[] { "a&quot;1|one", "b2|two" }, parts);
        }

        [Fact]
        public void Gallery_ShowsOneTilePerMediaInOrderAndPostsOpenMessageAndOpenFile()
        {
            var media = new List<ChatMedia>
            {
                new ChatMedia { FileName = "IMG-1.jpg", FullPath = "/c/a&b.jpg", MessageId = "m7", Sender = "Bob & Co" },
                new ChatMedia { FileName = "doc.pdf", FullPath = "/c/doc.pdf", MessageId = "m3", Sender = "Me", IsMine = true }
            };

            string html = HtmlRenderer.RenderMediaGallery(media, "Images", 2, "view-normal");

            // The optional group captures " mine" for the user's own media and an empty string
            // otherwise.
            var tiles = Regex.Matches(html, "<div class=\"tile media-item( mine)?\" data-path=\"([^\"]*)\" data-id=\"([^\"]*)\">.*?<div class=\"tile-sender\">([^<]*)</div>")
                .Cast<Match>().Select(m => m.Groups[1].Value + "|" + m.Groups[2].Value + "|" + m.Groups[3].Value + "|" + m.Groups[4].Value);
            // Tiles follow the input list order (m7 before m3), and the path and sender are
            // attribute or HTML encoded.
            Assert.Equal(new[] { "|/c/a&amp;b.jpg|m7|Bob &amp; Co", " mine|/c/doc.pdf|m3|Me" }, tiles);

            // The script treats a media click as open-message only on a gallery page.
            Assert.Matches("<body class=\"gallery-page[ \"]", html);
            Assert.Contains("post('open-message|' + m.getAttribute('data-id'))", html);
            // The check is positional: the open-file post must appear somewhere after the first
            // 'dblclick' text in the script.
            int dblclick = html.IndexOf("'dblclick'", StringComparison.Ordinal);
            Assert.True(dblclick > 0 && html.IndexOf("post('open-file|' + m.getAttribute('data-path'))", dblclick, StringComparison.Ordinal) > dblclick);
        }
    }
}
