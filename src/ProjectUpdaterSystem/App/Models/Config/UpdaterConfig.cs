/*
 * Updater settings, saved as JSON; when a manifest is stored here, its tests expect the manifest
 * service to split it for any organization key.
 */
using Clients.UpdateSystem.Models;

namespace App.Models.Config
{
    public class UpdaterConfig
    {
        public string OrganizationKey { get; set; }

        public string IikoPluginsFolderPath { get; set; }

        public string IikoCashServerFolderPath { get; set; }

        public bool HotUpdate { get; set; }

        public WorkersConfig WorkersConfig { get; set; }

        public UpdateManifest UpdateManifest { get; set; }
    }
}
