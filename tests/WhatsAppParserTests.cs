/*
 * Writes WhatsApp exports into a fresh temp folder and checks what WhatsAppParser.Parse returns
 * for them. xunit builds a new instance for each test, so the constructor gives each test its own
 * folder and Dispose deletes it. The tests cover Android and iOS line formats, continuation lines,
 * system lines, year inference, linking and merging of attached files, and which text file is
 * chosen.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace sytevik.Tests
{
    /// <summary>
    /// The "open a folder" job: WhatsAppParser.Parse on exports written into fresh temp folders.
    /// </summary>
    public class WhatsAppParserTests : IDisposable
    {
        /// <summary>
        /// A GUID name keeps the folders of different test instances apart.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sytevik-wa-" + Guid.NewGuid().ToString("N"));

        public WhatsAppParserTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Deletes recursively, including the written media files.
            Directory.Delete(_folder, true);
        }

        private void Write(string name, params string[] lines)
        {
            // Also writes placeholder media files containing "x", since these tests need only the
            // file to exist.
            File.WriteAllLines(Path.Combine(_folder, name), lines);
        }

        [Fact]
        public void Parse_ReadsAndroidAndIosLinesContinuationAndSystemLine()
        {
            // An Android line, its continuation, an iOS line with seconds, a system line without a
            // sender, and a text line after the system line.
            Write("_chat.txt",
                "12-03-2024 14:05 - Anna: Hallo",
                "tweede regel",
                "[12/03/2024, 14:06:10] Bob: Hi",
                "12-03-2024 14:07 - Anna heeft de groep gemaakt",
                "na systeemregel verloren");

            var messages = new WhatsAppParser().Parse(_folder);

            // Only three messages result; the last text line belongs to none of them.
            Assert.Equal(new[] { "msg-1", "msg-2", "msg-3" }, messages.Select(m => m.MessageId));
            // The system line gets an empty sender.
            Assert.Equal(new[] { "Anna", "Bob", "" }, messages.Select(m => m.Sender));
            // The continuation is joined to the previous text with Environment.NewLine.
            Assert.Equal(new[] { "Hallo" + Environment.NewLine + "tweede regel", "Hi", "Anna heeft de groep gemaakt" },
                messages.Select(m => m.Text));
            Assert.Equal(new DateTime?[] { new DateTime(2024, 3, 12, 14, 5, 0), new DateTime(2024, 3, 12, 14, 6, 10), new DateTime(2024, 3, 12, 14, 7, 0) },
                messages.Select(m => m.Timestamp));
            Assert.Equal(new[] { false, false, true }, messages.Select(m => m.IsSystemMessage));
        }

        [Fact]
        public void Parse_OldDutchLineWithoutYearTakesYearOfLineBefore()
        {
            // The second line carries the year 2014; the third has none and is expected to take
            // 2014 from the line before it, not 2024.
            Write("_chat.txt",
                "12-03-2024 14:05 - Anna: Hallo",
                "14:05 12 mrt. 2014 - Anna: Hoi",
                "14:07 13 mrt. - Bob: Doei");

            var messages = new WhatsAppParser().Parse(_folder);

            Assert.Equal(new[] { "Hoi", "Doei" }, messages.Skip(1).Select(m => m.Text));
            Assert.Equal(new DateTime?[] { new DateTime(2014, 3, 12, 14, 5, 0), new DateTime(2014, 3, 13, 14, 7, 0) },
                messages.Skip(1).Select(m => m.Timestamp));
        }

        [Fact]
        public void Parse_LinksAttachedFilesAndMergesMediaOnlyMessagesOfOneSenderAndMinute()
        {
            Write("IMG-20240312-WA0001.jpg", "x");
            Write("VID-20240312-WA0002.mp4", "x");
            Write("PTT-20240312-WA0003.opus", "x");
            Write("_chat.txt",
                "12-03-2024 14:05 - Anna: IMG-20240312-WA0001.jpg (file attached)",
                "12-03-2024 14:05 - Anna: VID-20240312-WA0002.mp4 (bestand bijgevoegd)",
                "12-03-2024 14:05 - Bob: PTT-20240312-WA0003.opus (file attached)",
                "12-03-2024 14:05 - Bob: ontbreekt.jpg (file attached)");

            // Anna's two media lines share a sender and a minute; Bob's lines point to one file
            // that exists and one that does not.
            var messages = new WhatsAppParser().Parse(_folder);

            // msg-2 disappears because Anna's video is merged into msg-1; Bob's line with the
            // missing file stays separate as msg-4.
            Assert.Equal(new[] { "msg-1", "msg-3", "msg-4" }, messages.Select(m => m.MessageId));
            Assert.All(messages, m => Assert.Equal("", m.Text));

            var anna = messages[0];
            // Both the English and the Dutch attachment suffixes link the file.
            Assert.Equal(new[] { "IMG-20240312-WA0001.jpg", "VID-20240312-WA0002.mp4" }, anna.MediaItems.Select(m => m.FileName));
            Assert.Equal(new[] { "image", "video" }, anna.MediaItems.Select(m => m.MediaType));
            Assert.Equal(Path.Combine(_folder, "IMG-20240312-WA0001.jpg"), anna.MediaItems[0].FullPath);
            // Merged media take the id of the message they were merged into.
            Assert.All(anna.MediaItems, m => Assert.Equal("msg-1", m.MessageId));

            // An .opus file counts as audio.
            Assert.Equal("audio", Assert.Single(messages[1].MediaItems).MediaType);
            // A file that is not in the folder leaves the message with no media.
            Assert.Empty(messages[2].MediaItems);
        }

        [Fact]
        public void Parse_PrefersChatTxtThenLargestTxtAndRejectsFolderWithoutTxt()
        {
            Write("_chat.txt", "12-03-2024 14:05 - Anna: uit chat");
            Write("notities.txt", "12-03-2024 14:05 - Bob: uit het grootste bestand, veel langer dan de chat");
            Write("kort.txt", "12-03-2024 14:05 - Cor: kort");
            var parser = new WhatsAppParser();

            // _chat.txt is chosen even though notities.txt is larger.
            Assert.Equal("uit chat", Assert.Single(parser.Parse(_folder)).Text);

            File.Delete(Path.Combine(_folder, "_chat.txt"));
            // Without _chat.txt the largest text file is read, and numbering starts again at
            // msg-1.
            var fromLargest = Assert.Single(parser.Parse(_folder));
            Assert.Equal("Bob", fromLargest.Sender);
            Assert.Equal("msg-1", fromLargest.MessageId);

            foreach (string txt in Directory.GetFiles(_folder, "*.txt"))
                File.Delete(txt);
            Write("IMG-20240312-WA0001.jpg", "x");
            // A folder with media but no text file throws FileNotFoundException, while a folder
            // that does not exist throws DirectoryNotFoundException.
            Assert.Throws<FileNotFoundException>(() => parser.Parse(_folder));
            Assert.Throws<DirectoryNotFoundException>(() => parser.Parse(Path.Combine(_folder, "ontbreekt")));
        }
    }
}
