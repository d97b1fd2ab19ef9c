/*
 * Checks an import source and returns a folder of text files to read from. A folder is accepted in
 * place as long as it directly holds at least one .txt file. A zip is unpacked into a fixed
 * per-user folder under local application data, which is wiped and recreated on every zip import,
 * and the same .txt check then runs on the extracted result. Failures surface as exceptions with
 * Dutch messages rather than as return values.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace sytevik
{
    public static class ArchiveLoader
    {
        public static string PrepareFolderSource(string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath))
                throw new ArgumentException("Geen map opgegeven.");

            if (!Directory.Exists(folderPath))
                throw new DirectoryNotFoundException("De gekozen map bestaat niet.");

            string[] txtFiles = Directory.GetFiles(folderPath, "*.txt", SearchOption.TopDirectoryOnly);

            if (txtFiles.Length == 0)
                throw new FileNotFoundException("Geen txt-bestand gevonden in de gekozen map.");

            return folderPath;
        }

        public static string PrepareZipSource(string zipPath)
        {
            if (string.IsNullOrWhiteSpace(zipPath))
                throw new ArgumentException("Geen zip-bestand opgegeven.");

            if (!File.Exists(zipPath))
                throw new FileNotFoundException("Het gekozen zip-bestand bestaat niet.");

            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            string importRoot = Path.Combine(
                localAppData,
                "sytevik",
                "imports",
                "current"
            );

            // Deleting first keeps files from an earlier import from lingering; this happens
            // before the archive is opened, so a bad or empty zip still leaves the folder empty.
            RecreateDirectory(importRoot);

            using (ZipArchive archive = ZipFile.OpenRead(zipPath))
            {
                if (archive.Entries.Count == 0)
                    throw new InvalidDataException("Het zip-bestand is leeg.");

                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Directory entries have an empty Name and are skipped.
                    if (string.IsNullOrWhiteSpace(entry.Name))
                        continue;

                    // Only the file name is kept, so folder structure is flattened and a later
                    // entry with the same name overwrites an earlier one through FileMode.Create.
                    string destinationPath = Path.Combine(importRoot, entry.Name);

                    using (Stream input = entry.Open())
                    using (FileStream output = new FileStream(
                        destinationPath,
                        FileMode.Create,
                        FileAccess.Write))
                    {
                        input.CopyTo(output);
                    }
                }
            }

            string[] txtFiles = Directory.GetFiles(importRoot, "*.txt", SearchOption.TopDirectoryOnly);

            if (txtFiles.Length == 0)
                throw new FileNotFoundException("Geen txt-bestand gevonden in het zip-bestand.");

            return importRoot;
        }

        private static void RecreateDirectory(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);

            Directory.CreateDirectory(path);
        }
    }
}
