/*
 * Plugins and Windows services of a manifest; either list may be absent.
 */
using System.Collections.Generic;

namespace Clients.UpdateSystem.Models
{
    public class UpdateManifest
    {
        public List<IikoPlugin> IikoPlugins { get; set; }

        public List<WindowsService> WindowsServices { get; set; }
    }
}
