/*
 * Plugin entry of an update manifest; Delete true puts it on the uninstall list.
 */
namespace Clients.UpdateSystem.Models
{
    public class IikoPlugin
    {
        public string Key { get; set; }

        public string Path { get; set; }

        public string Version { get; set; }

        public bool SpecificVersion { get; set; }

        public bool Delete { get; set; }
    }
}
