/*
 * Splits an organization's update manifest by each item's Delete flag into plugins and Windows
 * services to install or to uninstall; its tests expect a failed fetch to give empty lists.
 */
using Clients.UpdateSystem.Models;
using System.Collections.Generic;

namespace App.Interfaces
{
    public interface IUpdateManifestService
    {
        IEnumerable<IikoPlugin> GetPluginsToInstall(string organizationKey);

        IEnumerable<IikoPlugin> GetPluginsToUninstall(string organizationKey);

        IEnumerable<WindowsService> GetWindowsServicesToInstall(string organizationKey);

        IEnumerable<WindowsService> GetWindowsServicesToUninstall(string organizationKey);
    }
}
