/*
 * Produces a per-machine identifier as a Base64 SHA-256 hash of a GUID kept in the registry under
 * DeviceKey. The GUID is generated and stored the first time it is missing, so later calls return
 * the same hash. WMI helpers can also read the BIOS or fixed-disk serial number and hash it the
 * same way.
 */
using App.Interfaces;
using System.Security.Cryptography;
using System.Text;
using System;
using System.Linq;
using System.Management;
using Microsoft.Win32;

namespace App.Services
{
    public class DeviceTokenService : IDeviceTokenService
    {
        private readonly IRegistryService _registryService;

        public DeviceTokenService(IRegistryService registryService)
        {
            _registryService = registryService;
        }

        public string GetDeviceHash()
        {
            return this.GetDeviceHashByRegistry();
        }

        private string GetDeviceHashByRegistry()
        {
            string serialNumber = this.GetRegistryKey();

            byte[] serialNumberBytes = Encoding.UTF8.GetBytes(serialNumber);

            // The 32 hash bytes encode to a 44-character Base64 string.
            return Convert.ToBase64String(
                SHA256.Create().ComputeHash(serialNumberBytes));
        }

        private string GetDeviceHashByBIOSS()
        {
            string serialNumber = GetBIOSSerialNumber();

            byte[] serialNumberBytes = Encoding.UTF8.GetBytes(serialNumber);

            return Convert.ToBase64String(
                SHA256.Create().ComputeHash(serialNumberBytes));
        }

        internal string GetBIOSSerialNumber()
        {
            var queryString = "SELECT SerialNumber FROM Win32_BIOS";
            return this.GetSerialNumber(queryString);
        }

        [Obsolete("Не безопасно цепляться, есть кейсы неудачного получения.")]
        internal string GetDiskDriveSerialNumber()
        {
            var queryString = "SELECT SerialNumber FROM Win32_DiskDrive WHERE MediaType='Fixed hard disk media'";
            return this.GetSerialNumber(queryString);
        }

        internal string GetSerialNumber(string queryString)
        {
            var searcher = new ManagementObjectSearcher(queryString);
            // Only the first object returned by the WMI query is used; an empty result raises an
            // exception.
            var mo = searcher.Get().OfType<ManagementObject>().FirstOrDefault();

            if (mo != null)
            {
                return mo["SerialNumber"].ToString();
            }

            throw new Exception("Unable to generate device ID");
        }

        internal string GetRegistryKey()
        {
            try
            {
                var keyName = "DeviceKey";
                var serialNumber = _registryService.Read(keyName, Guid.Empty.ToString());

                // The empty GUID doubles as the read default, so a missing value, or one stored as
                // the empty GUID, triggers generating and writing a new one.
                if (serialNumber == Guid.Empty.ToString())
                {
                    serialNumber = Guid.NewGuid().ToString();
                    _registryService.Write(keyName, serialNumber);
                }

                return serialNumber;
            }
            catch (Exception)
            {
                // Any registry failure returns the empty GUID string, which is then hashed like a
                // generated key.
                return Guid.Empty.ToString();
            }
        }
    }
}
