/*
 * Checks registry access on the local machine hive. A value written through IRegistryService must
 * read back and appear under the update system key, and a missing value must give the default. The
 * device hash must be the Base64 SHA-256 of the stored device key and stay the same between calls.
 * PriorityRunHelper must set a service's Group to Event Log.
 */
using App.Interfaces;
using Autofac;
using Core.Helpers;
using Microsoft.Win32;
using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace App.Tests
{
    public class RegistryTests
    {
        private const string UpdateSystemKeyPath = @"SOFTWARE\WOW6432Node\BraleRia\UpdateSystem";

        [Fact]
        public void ValueWrittenIsReadBackAndMissingOneGivesTheDefault()
        {
            using (var app = new TestApp())
            {
                var registryService = app.Container.Resolve<IRegistryService>();
                // A fresh GUID name keeps runs from seeing each other's values; the value is
                // deleted at the end.
                var name = "Test" + Guid.NewGuid().ToString("N");

                Assert.Equal("none", registryService.Read(name, "none"));
                registryService.Write(name, "written");
                Assert.Equal("written", registryService.Read(name, "none"));
                Assert.Equal("written", Registry.LocalMachine.OpenSubKey(UpdateSystemKeyPath).GetValue(name));

                Registry.LocalMachine.OpenSubKey(UpdateSystemKeyPath, true).DeleteValue(name);
            }
        }

        [Fact]
        public void DeviceHashIsSha256OfTheDeviceKeyKeptInTheRegistry()
        {
            using (var app = new TestApp())
            {
                var deviceTokenService = app.Container.Resolve<IDeviceTokenService>();

                var hash = deviceTokenService.GetDeviceHash();
                // Read gives the default only when the value is absent, so the NotEqual check
                // shows GetDeviceHash left a device key behind.
                var deviceKey = app.Container.Resolve<IRegistryService>().Read("DeviceKey", Guid.Empty.ToString());

                Assert.NotEqual(Guid.Empty.ToString(), deviceKey);
                Assert.Equal(Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(deviceKey))), hash);
                // A second call must hash the same stored key rather than create another.
                Assert.Equal(hash, deviceTokenService.GetDeviceHash());
            }
        }

        [Fact]
        public void SetPriorityPutsTheServiceInTheEventLogGroup()
        {
            using (var app = new TestApp())
            {
                var serviceName = "Test" + Guid.NewGuid().ToString("N");
                var serviceKeyPath = @"SYSTEM\CurrentControlSet\Services\" + serviceName;

                PriorityRunHelper.SetPriority(serviceName, app.Container.Resolve<Serilog.ILogger>());

                Assert.Equal("Event Log", Registry.LocalMachine.OpenSubKey(serviceKeyPath).GetValue("Group"));
                // The key exists only because SetPriority wrote it, so the test removes it.
                Registry.LocalMachine.DeleteSubKey(serviceKeyPath);
            }
        }
    }
}
