/*
 * Extracts a zip archive into a folder, first deleting any files the archive would overwrite.
 */
using Serilog;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reactive.Linq;
using App.Interfaces;

namespace App.Services
{
    public class ZipArchiveService : IZipArchiveService
    {
        private readonly ILogger _logger;

        public ZipArchiveService(ILogger logger)
        {
            _logger = logger;
        }

        public void Unzip(string zipFilePath, string toPath)
        {
            // The trailing separator keeps a sibling folder such as C:\out2 from passing the
            // prefix check for C:\out.
            var fullToPath = Path.GetFullPath(toPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (var archive = ZipFile.OpenRead(zipFilePath))
            {
                // An entry such as ..\x.dll under C:\out resolves to C:\x.dll and fails the prefix
                // test, so the whole archive is refused before anything is deleted or extracted.
                if (archive.Entries.Any(i => !Path.GetFullPath(Path.Combine(toPath, i.FullName)).StartsWith(fullToPath, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new IOException($"Zip file {zipFilePath} has an entry outside the path {toPath}.");
                }

                // Files that entries would overwrite are deleted first, because ExtractToDirectory
                // throws when a target file already exists; directory entries are skipped since
                // File.Exists is false for them.
                archive.Entries
                    .Select(i => new { newFilePath = Path.Combine(toPath, i.FullName) })
                    .Select(i => new
                    {
                        isExist = File.Exists(i.newFilePath),
                        oldFilePath = i.newFilePath
                    })
                    .Where(i => i.isExist)
                    .ToList()
                    .ForEach(i => File.Delete(i.oldFilePath));
            }

            ZipFile.ExtractToDirectory(zipFilePath, toPath);
            _logger.Information("Zip file {ZipFilePath} has been unzipped to path {ToPath}.", zipFilePath, toPath);
        }
    }
}
