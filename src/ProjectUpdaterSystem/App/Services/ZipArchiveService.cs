using Serilog;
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
            using (var archive = ZipFile.OpenRead(zipFilePath))
            {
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
