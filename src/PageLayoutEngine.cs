using System;
using System.Collections.Generic;
using System.Linq;

namespace sytevik
{
    /// <summary>
    /// Splits measured message items and media tiles into pages of columns. The figures match
    /// MainForm's measuring code and HtmlRenderer's CSS, so measured heights hold on the page.
    /// </summary>
    public class PageLayoutEngine
    {
        public const int ColumnGap = 18;
        public const int SidePadding = 14;
        public const int MinColumnWidth = 210;
        public const int MaxColumns = 12;
        public const int ReservedHeight = 48 + 42 + 30;
        public const int MinColumnHeight = 220;

        // Height of one gallery tile, caption included; HtmlRenderer draws tiles at this height.
        public const int MediaTileHeight = 200;

        public class LayoutMessageItem
        {
            public ChatMessage? SourceMessage { get; set; }
            public string SegmentId { get; set; } = "";
            public string DisplayText { get; set; } = "";
            public bool IsContinuation { get; set; }
            public bool ShowSender { get; set; } = true;
            public bool ShowMedia { get; set; } = true;
            public bool ShowTimestamp { get; set; } = true;
            public int MeasuredHeight { get; set; }
        }

        public class LayoutColumn
        {
            public List<LayoutMessageItem> Items { get; set; } = new List<LayoutMessageItem>();
        }

        public class LayoutPage
        {
            public List<LayoutColumn> Columns { get; set; } = new List<LayoutColumn>();

            public List<LayoutMessageItem> AllItems => Columns.SelectMany(c => c.Items).ToList();
        }

        public class LayoutResult
        {
            public List<LayoutPage> Pages { get; set; } = new List<LayoutPage>();
            public int ColumnCount { get; set; } = 1;
        }

        public static int GetColumnCount(int width, int columnAdjustment)
        {
            int count = (width - 2 * SidePadding + ColumnGap) / (MinColumnWidth + ColumnGap);
            count = Math.Max(1, Math.Min(MaxColumns, count));
            return Math.Max(1, Math.Min(MaxColumns, count + columnAdjustment));
        }

        public static int GetColumnHeight(int height, double zoom)
        {
            int room = Math.Max(MinColumnHeight, height - ReservedHeight);
            return zoom > 0 ? (int)(room * zoom) : room;
        }

        public LayoutResult BuildMessageLayout(List<LayoutMessageItem> items, int width, int height, double zoom, int columnAdjustment)
        {
            var result = new LayoutResult { ColumnCount = GetColumnCount(width, columnAdjustment) };
            int room = GetColumnHeight(height, zoom);
            LayoutPage? page = null;
            LayoutColumn? column = null;
            int used = 0;

            foreach (var item in items ?? new List<LayoutMessageItem>())
            {
                if (column == null || (column.Items.Count > 0 && used + item.MeasuredHeight > room))
                {
                    if (page == null || page.Columns.Count == result.ColumnCount)
                    {
                        page = new LayoutPage();
                        result.Pages.Add(page);
                    }

                    column = new LayoutColumn();
                    page.Columns.Add(column);
                    used = 0;
                }

                column.Items.Add(item);
                used += item.MeasuredHeight;
            }

            return result;
        }

        public LayoutResult BuildMediaLayout(List<ChatMedia> media, int width, int height, double zoom, int columnAdjustment)
        {
            var result = new LayoutResult { ColumnCount = GetColumnCount(width, columnAdjustment) };
            int rows = Math.Max(1, (GetColumnHeight(height, zoom) + ColumnGap) / (MediaTileHeight + ColumnGap));
            LayoutPage? page = null;

            for (int i = 0; i < (media?.Count ?? 0); i++)
            {
                if (i % (rows * result.ColumnCount) == 0)
                {
                    page = new LayoutPage();
                    result.Pages.Add(page);
                }

                if (i % rows == 0)
                    page!.Columns.Add(new LayoutColumn());

                var m = media![i];
                page!.Columns[page.Columns.Count - 1].Items.Add(new LayoutMessageItem
                {
                    SourceMessage = new ChatMessage
                    {
                        MessageId = m.MessageId,
                        Sender = m.Sender,
                        Timestamp = m.Timestamp,
                        IsMine = m.IsMine,
                        Text = "",
                        MediaItems = new List<ChatMedia> { m }
                    },
                    SegmentId = (m.MessageId ?? "") + "__media" + i,
                    DisplayText = m.FileName ?? "",
                    MeasuredHeight = MediaTileHeight
                });
            }

            return result;
        }
    }
}
