/*
 * Checks ICmdService end to end: Run must pass the command to the shell and return only when it
 * ends, even when its output is large. The install and uninstall calls must reach InstallUtil,
 * which logs the bare path whether or not the path was passed in quotes.
 */
using App.Interfaces;
using Autofac;
using System;
using System.IO;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// Runs in stubs/Windows, which plays %WINDIR% (the xunit runner moves to the tests' folder), with
    /// stubs/Windows/System32 first on PATH, as the README's test command sets it: there are the cmd and InstallUtil stand-ins.
    /// </summary>
    public class CmdServiceTests
    {
        public CmdServiceTests()
        {
            // Relative files such as cmd_ran.txt and InstallUtil.InstallLog resolve against this
            // folder, five levels up from the test output and into stubs.
            Directory.SetCurrentDirectory(Path.Combine(TestApp.RootFolderPath, "../../../../../stubs/Windows"));
        }

        [Fact]
        public void CommandRunsThroughCmd()
        {
            using (var app = new TestApp())
            {
                app.Container.Resolve<ICmdService>().Run("echo ran > cmd_ran.txt");
            }

            Assert.Equal("ran", File.ReadAllText("cmd_ran.txt").Trim());
            File.Delete("cmd_ran.txt");
        }

        [Fact]
        public void CommandWithLargeOutputFinishes()
        {
            using (var app = new TestApp())
            {
                // The marker is written only after the output finishes, so a Run that hangs or
                // returns early fails the test.
                app.Container.Resolve<ICmdService>().Run("seq 1 100000 && echo ran > cmd_ran.txt");
            }

            Assert.Equal("ran", File.ReadAllText("cmd_ran.txt").Trim());
            File.Delete("cmd_ran.txt");
        }

        [Fact]
        public void ServiceIsInstalledAndUninstalledThroughInstallUtil()
        {
            var servicePath = Path.Combine(Path.GetTempPath(), "Acme Sync.exe");
            File.WriteAllText(servicePath, "service");
            // Deleting the log first keeps lines from earlier runs out of the assertion.
            File.Delete("InstallUtil.InstallLog");

            using (var app = new TestApp())
            {
                var cmdService = app.Container.Resolve<ICmdService>();
                cmdService.RunInstallService(servicePath);
                cmdService.RunUninstallService("\"" + servicePath + "\"");

                // A quote inside the path must be rejected before anything runs, so the log holds
                // only two lines.
                Assert.Throws<ArgumentException>(() => cmdService.RunInstallService("Acme\"Sync.exe"));
            }

            Assert.Equal(new[] { "Installed " + servicePath, "Uninstalled " + servicePath },
                File.ReadAllLines("InstallUtil.InstallLog"));
            File.Delete("InstallUtil.InstallLog");
            File.Delete(servicePath);
        }
    }
}
