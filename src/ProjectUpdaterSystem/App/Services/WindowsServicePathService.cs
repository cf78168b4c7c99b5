/*
 * Builds the WindowsServices path under the root from IUpdaterPathService, creating the folder on
 * each read when missing and returning its full path, for example root\WindowsServices.
 */
using App.Interfaces;
using System.IO;

namespace App.Services
{
    public class WindowsServicePathService : IWindowsServicePathService
    {
        private readonly IUpdaterPathService _updaterPathService;

        public WindowsServicePathService(IUpdaterPathService updaterPathService)
        {
            _updaterPathService = updaterPathService;
        }

        public string WindowsServicesPath =>
            Directory.CreateDirectory(Path.Combine(_updaterPathService.RootFolderPath, "WindowsServices")).FullName;
    }
}
