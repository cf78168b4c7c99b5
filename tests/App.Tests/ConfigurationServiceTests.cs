/*
 * Checks the configuration service through a fresh container per test. The first Get saves
 * defaults and sends the organization key to the terminal as the Organization.Key attribute. An
 * empty plugins path is filled from the default and a config pushed into the terminal folder
 * replaces the saved one. A file that is not JSON yields a blank config and a logged error.
 */
using App.Interfaces;
using Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog.Events;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace App.Tests
{
    public class ConfigurationServiceTests
    {
        /// <summary>
        /// Reads one attribute from the terminal's attributes.json, or null when nothing has been
        /// sent yet; a key missing from an existing file throws KeyNotFoundException.
        /// </summary>
        private static string Attribute(string key)
        {
            var path = Path.Combine(TestApp.TerminalFolderPath, "attributes.json");
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))[key]
                : null;
        }

        [Fact]
        public void FirstGetWritesTheDefaultsAndSendsTheDemoOrganizationKey()
        {
            using (var app = new TestApp())
            {
                var config = app.Container.Resolve<IConfigurationService>().Get();

                Assert.True(config.HotUpdate);
                Assert.True(JObject.Parse(File.ReadAllText(TestApp.ConfigFilePath)).Value<bool>("HotUpdate"));
                Assert.Equal("demo_org_focus_group", Attribute("Organization.Key"));
            }
        }

        [Fact]
        public void EmptyPluginsFolderPathIsFilledFromTheDefault()
        {
            // The assertion expects exactly this relative path, so the folder is created in the
            // current directory first and removed in finally.
            var pluginsFolderPath = Path.Combine("iiko", "iikoRMS", "Front.Net", "Plugins");
            Directory.CreateDirectory(pluginsFolderPath);
            try
            {
                using (var app = new TestApp(
                    "{\"OrganizationKey\":\"acme\",\"IikoPluginsFolderPath\":\"\",\"IikoCashServerFolderPath\":\"cash\"}"))
                {
                    var config = app.Container.Resolve<IConfigurationService>().Get();

                    Assert.Equal(pluginsFolderPath, config.IikoPluginsFolderPath);
                    Assert.Equal("cash", config.IikoCashServerFolderPath);
                    Assert.Contains("Front.Net", File.ReadAllText(TestApp.ConfigFilePath));
                    Assert.Equal("acme", Attribute("Organization.Key"));
                }
            }
            finally
            {
                Directory.Delete("iiko", true);
            }
        }

        [Fact]
        public void ConfigPushedByTheTerminalIsSaved()
        {
            using (var app = new TestApp())
            {
                var configurationService = app.Container.Resolve<IConfigurationService>();
                configurationService.Get();

                // Writing config.json raises the terminal watcher's events; the service is
                // expected to save the pushed config and resend its key.
                File.WriteAllText(Path.Combine(TestApp.TerminalFolderPath, "config.json"),
                    "{\"OrganizationKey\":\"pushed\",\"HotUpdate\":false}");

                // The push is handled on a watcher thread, so the test polls through WaitFor for
                // up to about ten seconds.
                Assert.True(TestApp.WaitFor(() => Attribute("Organization.Key") == "pushed"));
                Assert.Equal("pushed", configurationService.Get().OrganizationKey);
                Assert.False(configurationService.Get().HotUpdate);
            }
        }

        [Fact]
        public void FileThatIsNotJsonGivesNewConfigAndLogsTheError()
        {
            using (var app = new TestApp("not json"))
            {
                var config = app.Container.Resolve<IConfigurationService>().Get();

                // Unlike a missing file, whose defaults set HotUpdate, an unparsable one gives a
                // new config with default values, and the error event carries the exception.
                Assert.False(config.HotUpdate);
                Assert.Null(config.OrganizationKey);
                Assert.Contains(app.Events, item => item.Level == LogEventLevel.Error && item.Exception != null);
            }
        }
    }
}
