/*
 * Roots all updater folders at the application's base directory; the Service and ComponentsUpdater
 * getters create their folder on every read when absent and return its full path.
 */
using App.Interfaces;
using System;
using System.IO;

namespace App.Services
{
    public class UpdaterPathService : IUpdaterPathService
    {
        public string RootFolderPath => AppDomain.CurrentDomain.BaseDirectory;

        public string ServiceFolderPath => Directory.CreateDirectory(Path.Combine(RootFolderPath, "Service")).FullName;

        public string ComponentsUpdaterPath =>
            Directory.CreateDirectory(Path.Combine(RootFolderPath, "ComponentsUpdater")).FullName;
    }
}
