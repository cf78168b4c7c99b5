/*
 * Returns the machine's network adapters; tests expect at least one.
 */
using System.Net.NetworkInformation;

namespace App.Interfaces
{
    public interface INetworkInterfaceService
    {
        NetworkInterface[] GetAllNetworkInterfaces();
    }
}
