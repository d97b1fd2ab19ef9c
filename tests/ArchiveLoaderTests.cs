/*
 * Checks that ArchiveLoader.PrepareZipSource unpacks a ZIP into a fixed import folder under the
 * test data home, flattening nested paths, emptying what the previous import left, and rejecting
 * archives that hold no text file. Each test builds its archives with WriteZip in a zip folder
 * owned by its test class instance, which Dispose deletes. The import folder itself is never
 * deleted here, so later tests depend on PrepareZipSource clearing it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

namespace sytevik.Tests
{
    /// <summary>
    /// The "open a ZIP" job. Imports land under the test data home, never the user's own.
    /// </summary>
    public class ArchiveLoaderTests : IDisposable
    {
        private readonly string _importFolder;
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so test class instances never share
        /// a zip folder.
        /// </summary>
        private readonly string _zipFolder = Path.Combine(Path.GetTempPath(), "sytevik-zip-" + Guid.NewGuid().ToString("N"));

        public ArchiveLoaderTests()
        {
            // The expected import path, compared against PrepareZipSource's return value and the
            // parsed media paths.
            _importFolder = Path.Combine(TestEnvironment.DataHome(), "sytevik", "imports", "current");
            Directory.CreateDirectory(_zipFolder);
        }

        public void Dispose()
        {
            // Recursive delete removes every generated archive; the import folder under the data
            // home stays in place.
            Directory.Delete(_zipFolder, true);
        }

        /// <summary>
        /// Entries are name/content pairs; a name ending in "/" becomes a directory entry.
        /// </summary>
        private string WriteZip(params string[] entries)
        {
            string zipPath = Path.Combine(_zipFolder, Guid.NewGuid().ToString("N") + ".zip");
            using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                // Entries are read in pairs, so an odd count would index past the end of the
                // array.
                for (int i = 0; i < entries.Length; i += 2)
                {
                    // UTF8Encoding(false) writes no byte order mark, so each entry holds exactly
                    // the given text; a "/" entry gets zero bytes.
                    using (var writer = new StreamWriter(zip.CreateEntry(entries[i]).Open(), new UTF8Encoding(false)))
                    {
                        writer.Write(entries[i + 1]);
                    }
                }
            }
            return zipPath;
        }

        [Fact]
        public void PrepareZipSource_ExtractsFlattenedIntoImportFolderThatParserReads()
        {
            // The chat file and the picture sit in nested folders, yet the asserts below expect
            // both directly in the import folder.
            string zip = WriteZip(
                "WhatsApp Chat/", "",
                "WhatsApp Chat/_chat.txt", "12-03-2024 14:05 - Anna: IMG-20240312-WA0001.jpg (file attached)\n",
                "WhatsApp Chat/media/IMG-20240312-WA0001.jpg", "x");

            string folder = ArchiveLoader.PrepareZipSource(zip);

            Assert.Equal(_importFolder, folder);
            // The parser reads the returned folder, and the single chat line must yield exactly
            // one message with one attachment.
            var message = Assert.Single(new WhatsAppParser().Parse(folder));
            Assert.Equal("Anna", message.Sender);
            Assert.Equal(Path.Combine(_importFolder, "IMG-20240312-WA0001.jpg"), Assert.Single(message.MediaItems).FullPath);
        }

        [Fact]
        public void PrepareZipSource_RemovesFilesOfThePreviousImport()
        {
            // The first import leaves two files behind in the import folder.
            ArchiveLoader.PrepareZipSource(WriteZip("_chat.txt", "oud", "oud.jpg", "x"));

            string folder = ArchiveLoader.PrepareZipSource(WriteZip("nieuw.txt", "nieuw"));

            // Only the second archive's file survives, which also shows that a text file of any
            // name is accepted.
            Assert.Equal(new[] { "nieuw.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName));
        }

        [Fact]
        public void PrepareZipSource_RejectsEmptyZipZipWithoutTxtAndMissingFile()
        {
            // An archive with no entries throws InvalidDataException, while one without a .txt
            // throws FileNotFoundException, as a missing path does.
            Assert.Throws<InvalidDataException>(() => ArchiveLoader.PrepareZipSource(WriteZip()));
            Assert.Throws<FileNotFoundException>(() => ArchiveLoader.PrepareZipSource(WriteZip("foto.jpg", "x")));
            Assert.Throws<FileNotFoundException>(() => ArchiveLoader.PrepareZipSource(Path.Combine(_zipFolder, "ontbreekt.zip")));
        }
    }
}
