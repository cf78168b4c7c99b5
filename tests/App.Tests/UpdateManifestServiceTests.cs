/*
 * Checks how the manifest service splits items by Delete. A manifest saved in the config is used
 * for any key; otherwise the manifest comes from a local HTTP server at the UpdateSystemUrl
 * setting and gets the system plugin added once. A failed fetch gives four empty lists.
 */
using App.Interfaces;
using Autofac;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace App.Tests
{
    public class UpdateManifestServiceTests
    {
        /// <summary>
        /// Two plugins and two services, one of each marked Delete, so every list should hold
        /// exactly one key.
        /// </summary>
        private const string Manifest =
            "{\"IikoPlugins\":[{\"Key\":\"Acme.Loyalty\",\"Delete\":false},{\"Key\":\"Acme.OldMenu\",\"Delete\":true}]," +
            "\"WindowsServices\":[{\"Key\":\"AcmeSync\",\"Delete\":false},{\"Key\":\"AcmeLegacy\",\"Delete\":true}]}";

        /// <summary>
        /// Answers requests on a background task while the listener listens; the organization key
        /// is the URL's last segment, for example .../manifest/acme gives acme.
        /// </summary>
        private static HttpListener ServeManifests()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(ConfigurationManager.AppSettings["UpdateSystemUrl"]);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    var organizationKey = context.Request.Url.AbsolutePath.Split('/').Last();
                    // acme gets the full manifest, legacy gets one plugin marked for deletion, and
                    // any other key gets a 404.
                    var body = organizationKey == "acme" ? Manifest
                        : organizationKey == "legacy" ? "{\"IikoPlugins\":[{\"Key\":\"Braleria.System\",\"Delete\":true}]}"
                        : null;
                    context.Response.StatusCode = body == null ? 404 : 200;
                    var bytes = Encoding.UTF8.GetBytes(body ?? "not found");
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        /// <summary>
        /// Round-trips the items through JSON so plugins and services alike give their Key values
        /// joined by commas, for example A,B.
        /// </summary>
        private static string Keys(IEnumerable<object> items)
        {
            return string.Join(",", JArray.FromObject(items).Select(item => item["Key"]));
        }

        [Fact]
        public void ConfigsOwnManifestIsSplitByDelete()
        {
            // OrganizationKey is absent and the stored manifest answers even the key any, so no
            // server is running.
            using (var app = new TestApp("{\"IikoPluginsFolderPath\":\"p\",\"IikoCashServerFolderPath\":\"c\",\"UpdateManifest\":" + Manifest + "}"))
            {
                var service = app.Container.Resolve<IUpdateManifestService>();

                Assert.Equal("Acme.Loyalty", Keys(service.GetPluginsToInstall("any")));
                Assert.Equal("Acme.OldMenu", Keys(service.GetPluginsToUninstall("any")));
                Assert.Equal("AcmeSync", Keys(service.GetWindowsServicesToInstall("any")));
                Assert.Equal("AcmeLegacy", Keys(service.GetWindowsServicesToUninstall("any")));
            }
        }

        [Fact]
        public void ServersManifestGetsTheSystemPluginOnce()
        {
            using (var listener = ServeManifests())
            using (var app = new TestApp("{\"IikoPluginsFolderPath\":\"p\",\"IikoCashServerFolderPath\":\"c\"}"))
            {
                var service = app.Container.Resolve<IUpdateManifestService>();

                // The server's manifest lacks the system plugin, so the service is expected to
                // append it to the install list after the listed plugins.
                Assert.Equal("Acme.Loyalty,Braleria.System", Keys(service.GetPluginsToInstall("acme")));
                Assert.Equal("Acme.OldMenu", Keys(service.GetPluginsToUninstall("acme")));
                Assert.Equal("AcmeSync", Keys(service.GetWindowsServicesToInstall("acme")));
                Assert.Equal("AcmeLegacy", Keys(service.GetWindowsServicesToUninstall("acme")));

                // When the manifest already marks the system plugin for deletion, it must not be
                // added to install and appears once in the uninstall list.
                Assert.Empty(service.GetPluginsToInstall("legacy"));
                Assert.Equal("Braleria.System", Keys(service.GetPluginsToUninstall("legacy")));
            }
        }

        [Fact]
        public void FailingServerGivesEmptyLists()
        {
            using (var listener = ServeManifests())
            using (var app = new TestApp("{\"OrganizationKey\":\"unknown\",\"IikoPluginsFolderPath\":\"p\",\"IikoCashServerFolderPath\":\"c\"}"))
            {
                var service = app.Container.Resolve<IUpdateManifestService>();

                // Although acme is served, every list must be empty: the config's own key,
                // unknown, draws a 404, so the test expects the config key to drive the fetch when
                // set.
                Assert.Empty(service.GetPluginsToInstall("acme"));
                Assert.Empty(service.GetPluginsToUninstall("acme"));
                Assert.Empty(service.GetWindowsServicesToInstall("acme"));
                Assert.Empty(service.GetWindowsServicesToUninstall("acme"));
            }
        }
    }
}
