using System.IO;

namespace MovieMaker.Common.Utls
{
    public static class FileSystem
    {
        /// <summary>Copies sourceDir into destDir recursively, overwriting files.</summary>
        public static void CopyFolder(string sourceDir, string destDir)
        {
            // Creating destDir before listing lets empty source folders be copied too. Files
            // already in destDir that the source lacks are kept.
            Directory.CreateDirectory(destDir);
            foreach (string file in Directory.GetFiles(sourceDir))
            {
                File.Copy(file, Path.Combine(destDir, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(sourceDir))
            {
                CopyFolder(dir, Path.Combine(destDir, Path.GetFileName(dir)));
            }
        }
    }
}
