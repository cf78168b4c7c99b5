/*
 * Returns every network adapter on the machine via NetworkInterface.GetAllNetworkInterfaces,
 * behind INetworkInterfaceService.
 */
using App.Interfaces;
using System.Net.NetworkInformation;

namespace App.Services
{
    public class NetworkInterfaceService : INetworkInterfaceService
    {
        public NetworkInterface[] GetAllNetworkInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces();
        }
    }
}
