using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace sytevik.Tests
{
    public class PageLayoutEngineTests
    {
        private readonly PageLayoutEngine _engine = new PageLayoutEngine();

        [Fact]
        public void MessageLayout_BreaksColumnsAndPagesAtTheRoomAndKeepsOrder()
        {
            // Width 500 gives 2 columns; height 420 leaves a room of 300 per column, filled exactly by the first.
            int[] heights = { 100, 150, 50, 200, 120, 400, 50, 80, 300, 10 };
            var items = heights.Select((h, i) => new PageLayoutEngine.LayoutMessageItem
            {
                SourceMessage = new ChatMessage { MessageId = "m" + i },
                SegmentId = "s" + i,
                MeasuredHeight = h
            }).ToList();

            var layout = _engine.BuildMessageLayout(items, 500, 420, 1.0, 0);

            const int room = 300;
            Assert.Equal(2, layout.ColumnCount);
            Assert.Equal(items, layout.Pages.SelectMany(p => p.AllItems));
            var columns = layout.Pages.SelectMany(p => p.Columns).ToList();
            for (int c = 0; c < columns.Count; c++)
            {
                int sum = columns[c].Items.Sum(i => i.MeasuredHeight);
                Assert.True(sum <= room || columns[c].Items.Count == 1, "column " + c + " overflows: " + sum);
                // A column only closes when the next item would not have fitted.
                if (c + 1 < columns.Count)
                    Assert.True(sum + columns[c + 1].Items[0].MeasuredHeight > room, "column " + c + " closed early");
            }
            // Pages fill up to ColumnCount columns before the next one starts.
            Assert.All(layout.Pages.Take(layout.Pages.Count - 1), p => Assert.Equal(layout.ColumnCount, p.Columns.Count));
            Assert.Equal(
                new[] { "100,150,50|200", "120|400", "50,80|300", "10" },
                layout.Pages.Select(p => string.Join("|", p.Columns.Select(c => string.Join(",", c.Items.Select(i => i.MeasuredHeight))))));
        }

        [Theory]
        [InlineData(466, 0, 2)]     // (466 - 28 + 18) / 228 = 2 exactly
        [InlineData(465, 0, 1)]     // one pixel less floors to 1
        [InlineData(100, -1, 1)]    // never below 1
        [InlineData(466, 1, 3)]     // Small view: one more column
        [InlineData(2746, 1, 12)]   // 12 from the width, the extra column clamps at 12
        [InlineData(5000, -1, 11)]  // the width count clamps at 12 before the adjustment
        public void ColumnCount_FollowsWidthFormulaAndAdjustmentWithinOneToTwelve(int width, int adjustment, int expected)
        {
            Assert.Equal(expected, _engine.BuildMessageLayout(new List<PageLayoutEngine.LayoutMessageItem>(), width, 420, 1.0, adjustment).ColumnCount);
            Assert.Equal(expected, _engine.BuildMediaLayout(new List<ChatMedia>(), width, 420, 1.0, adjustment).ColumnCount);
        }

        [Fact]
        public void MediaLayout_WrapsEachMediaAndFillsPagesColumnByColumn()
        {
            // Room for exactly two tile rows (two tiles plus one gap); width 500 gives 2 columns.
            int height = PageLayoutEngine.ReservedHeight + 2 * PageLayoutEngine.MediaTileHeight + PageLayoutEngine.ColumnGap;
            var media = Enumerable.Range(0, 5).Select(i => new ChatMedia
            {
                FileName = "IMG-" + i + ".jpg",
                MessageId = "m" + i,
                Sender = "Sender " + i,
                Timestamp = new DateTime(2024, 1, 1).AddMinutes(i)
            }).ToList();

            var layout = _engine.BuildMediaLayout(media, 500, height, 1.0, 0);

            Assert.Equal(2, layout.ColumnCount);
            Assert.Equal(new[] { "2,2", "1" }, layout.Pages.Select(p => string.Join(",", p.Columns.Select(c => c.Items.Count))));
            var items = layout.Pages.SelectMany(p => p.AllItems).ToList();
            Assert.Equal(media.Count, items.Count);
            for (int i = 0; i < media.Count; i++)
            {
                var source = items[i].SourceMessage;
                Assert.Same(media[i], Assert.Single(source.MediaItems));
                Assert.Equal(media[i].MessageId, source.MessageId);
                Assert.Equal(media[i].Sender, source.Sender);
                Assert.Equal(media[i].Timestamp, source.Timestamp);
            }

            // One pixel less leaves room for a single row, so each page holds 2 tiles.
            var oneRow = _engine.BuildMediaLayout(media, 500, height - 1, 1.0, 0);
            Assert.Equal(new[] { "1,1", "1,1", "1" }, oneRow.Pages.Select(p => string.Join(",", p.Columns.Select(c => c.Items.Count))));
        }
    }
}
