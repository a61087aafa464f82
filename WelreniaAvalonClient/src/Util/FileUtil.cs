/*
 * Copies a directory's files into a destination, and with copySubDirs also each subdirectory
 * recursively. Destination directories are created as needed.
 */
using System;
using System.IO;

namespace Welrenia.Avalon.Client.Util
{
    public static class FileUtil
    {
        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            try
            {
                DirectoryInfo dir = new(sourceDirName);

                if (!dir.Exists)
                    throw new
                        DirectoryNotFoundException("Source directory does not exist or could not be found: "
                                                   + sourceDirName);

                // The subdirectory list is read before the destination is created, so a
                // destination directly inside the source is not among the subdirectories copied at
                // this level.
                DirectoryInfo[] dirs = dir.GetDirectories();
                if (!Directory.Exists(destDirName)) Directory.CreateDirectory(destDirName);

                FileInfo[] files = dir.GetFiles();
                foreach (FileInfo file in files)
                {
                    var temppath = Path.Combine(destDirName, file.Name);
                    // Existing destination files are not overwritten. Any exception, including a
                    // missing source, ends the whole copy, leaves already copied files in place and
                    // reaches the caller.
                    file.CopyTo(temppath, false);
                }

                // copySubDirs is passed down unchanged. For example, copying A that contains
                // B/c.txt creates dest/B and copies c.txt into it.
                if (copySubDirs)
                    foreach (DirectoryInfo subdir in dirs)
                    {
                        var temppath = Path.Combine(destDirName, subdir.Name);
                        DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                    }
            }
            catch (Exception)
            {
                // The catch only rethrows, so every exception reaches the caller with its original
                // stack.
                throw;
            }
        }
    }
}
