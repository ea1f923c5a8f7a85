using System.IO;
using System.IO.Compression;

namespace MovieMaker.Common.Utls
{
    public static class CompressUtl
    {
        /// <summary>
        /// Extracts a zip archive into destDir, creating it and overwriting existing files.
        /// Throws on a broken archive.
        /// </summary>
        public static void DeCompressDirectory(string archivePath, string destDir)
        {
            // The trailing separator makes the prefix check below reject sibling folders: with
            // root "out", a target in "out2" does not start with "out\".
            string root = Path.GetFullPath(destDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(root);
            using (ZipArchive archive = ZipFile.OpenRead(archivePath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.GetFullPath(Path.Combine(root, entry.FullName));
                    // An entry whose resolved path leaves root, such as "../x", stops the whole
                    // extraction. Files already written stay on disk.
                    if (!target.StartsWith(root))
                    {
                        throw new IOException("Archive entry outside the target folder: " + entry.FullName);
                    }
                    // An empty Name means the entry is a folder.
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }
    }
}
