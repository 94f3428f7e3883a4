/*
 * Thin wrappers over System.IO for joining paths, testing whether files and folders exist, and
 * creating folders.
 */
using System.IO;

namespace MinoLia
{
    /// <summary>
    /// ファイル・フォルダ操作
    /// </summary>
    public static class FileSystem
    {
        public static string PathString(string directory, string name)
        {
            // If name is rooted, Path.Combine returns name alone and drops directory.
            return Path.Combine(directory, name);
        }

        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>親フォルダの下にフォルダを作る（既にあればそのまま返す）</summary>
        public static DirectoryInfo CreateDirectory(string parent, string sub)
        {
            // Any missing intermediate folders under parent are created as well.
            return Directory.CreateDirectory(Path.Combine(parent, sub));
        }
    }
}
