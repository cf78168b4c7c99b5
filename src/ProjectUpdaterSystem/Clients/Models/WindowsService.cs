/*
 * Windows service entry of a manifest; Delete true means uninstall.
 */
namespace Clients.UpdateSystem.Models
{
    public class WindowsService
    {
        public string Key { get; set; }

        public bool Delete { get; set; }
    }
}
