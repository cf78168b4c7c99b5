/*
 * Checks the folder watchers resolved from the container: writing a file into the Service folder
 * must raise Created and Changed with its full path within ten seconds, and a watcher over a
 * missing plugins folder must still be built.
 */
using App.Services;
using Autofac;
using System;
using System.IO;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Xunit;

namespace App.Tests
{
    public class FileSystemWatcherServiceTests
    {
        [Fact]
        public void WatcherReportsFileCreatedInItsFolder()
        {
            using (var app = new TestApp())
            {
                var watcher = app.Container.Resolve<UpdaterFolderWatcherService>();
                // Both tasks subscribe here, before the write, since FirstAsync only sees events
                // raised after subscription.
                var created = watcher.Created.FirstAsync().Timeout(TimeSpan.FromSeconds(10)).ToTask();
                var changed = watcher.Changed.FirstAsync().Timeout(TimeSpan.FromSeconds(10)).ToTask();
                var path = Path.Combine(TestApp.RootFolderPath, "Service", "update.zip");

                File.WriteAllText(path, "zip");
                try
                {
                    Assert.Equal(path, created.Result);
                    Assert.Equal(path, changed.Result);
                }
                finally
                {
                    File.Delete(path);
                }
            }
        }

        [Fact]
        public void MissingFolderGivesWatcherThatDoesNotThrow()
        {
            // The configured plugins path does not exist, and resolving the watcher must not
            // throw.
            using (var app = new TestApp("{\"IikoPluginsFolderPath\":\"/missing/plugins\",\"IikoCashServerFolderPath\":\"c\"}"))
            {
                Assert.NotNull(app.Container.Resolve<IikoPluginsFolderWatcherService>().Changed);
            }
        }
    }
}
