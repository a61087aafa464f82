/*
 * Checks that FileUtil.DirectoryCopy reports failures by throwing: a missing source directory
 * gives DirectoryNotFoundException. The temporary root is deleted in finally whether or not the
 * asserts pass.
 */
using Welrenia.Avalon.Client.Util;
using Xunit;

namespace Welrenia.Tests.Tools;

public class FileUtilTests
{
    [Fact]
    public void DirectoryCopy_ReportsAFailedCopy()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        try
        {
            var source = Directory.CreateDirectory(Path.Combine(root, "source")).FullName;
            var destination = Directory.CreateDirectory(Path.Combine(root, "destination")).FullName;
            File.WriteAllText(Path.Combine(source, "a.txt"), "new");
            // The destination already holds a.txt, and the copy below is expected to fail with
            // IOException.
            File.WriteAllText(Path.Combine(destination, "a.txt"), "old");

            Assert.Throws<DirectoryNotFoundException>(() =>
                FileUtil.DirectoryCopy(Path.Combine(root, "missing"), destination, true));
            Assert.Throws<IOException>(() => FileUtil.DirectoryCopy(source, destination, true));
        }
        finally
        {
            Directory.Delete(root, true);
        }
    }
}
