/*
 * Checks Unzip against archives built during the test in a random temp folder. An entry must
 * overwrite an existing file in a nested folder. An entry whose path climbs out of the target must
 * raise IOException and leave the file outside untouched.
 */
using App.Interfaces;
using Autofac;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace App.Tests
{
    public class ZipArchiveServiceTests
    {
        [Fact]
        public void UnzipReplacesExistingFileInASubfolder()
        {
            // A random folder per test keeps runs from touching each other's files.
            var folderPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var sourcePath = Path.Combine(folderPath, "source");
            var targetPath = Path.Combine(folderPath, "target");
            Directory.CreateDirectory(Path.Combine(sourcePath, "lib"));
            Directory.CreateDirectory(Path.Combine(targetPath, "lib"));
            File.WriteAllText(Path.Combine(sourcePath, "lib", "plugin.dll"), "new");
            File.WriteAllText(Path.Combine(targetPath, "lib", "plugin.dll"), "old");
            // CreateFromDirectory stores entries relative to source, so the archive holds
            // lib/plugin.dll, the same path as the existing file in target.
            ZipFile.CreateFromDirectory(sourcePath, Path.Combine(folderPath, "plugin.zip"));

            using (var app = new TestApp())
            {
                app.Container.Resolve<IZipArchiveService>().Unzip(Path.Combine(folderPath, "plugin.zip"), targetPath);
            }

            Assert.Equal("new", File.ReadAllText(Path.Combine(targetPath, "lib", "plugin.dll")));
            Directory.Delete(folderPath, true);
        }

        [Fact]
        public void UnzipRefusesAnEntryOutsideTheFolderAndKeepsTheFileThere()
        {
            var folderPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var targetPath = Path.Combine(folderPath, "target");
            Directory.CreateDirectory(targetPath);
            File.WriteAllText(Path.Combine(folderPath, "settings.txt"), "old");
            // CreateEntry keeps the ../ prefix as given, so extracting it into target would land
            // on folderPath/settings.txt.
            using (var archive = ZipFile.Open(Path.Combine(folderPath, "plugin.zip"), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("../settings.txt").Open()))
            {
                writer.Write("new");
            }

            using (var app = new TestApp())
            {
                Assert.Throws<IOException>(() =>
                    app.Container.Resolve<IZipArchiveService>().Unzip(Path.Combine(folderPath, "plugin.zip"), targetPath));
            }

            // The old content shows that Unzip refused the entry before writing it.
            Assert.Equal("old", File.ReadAllText(Path.Combine(folderPath, "settings.txt")));
            Directory.Delete(folderPath, true);
        }
    }
}
