/*
 * Console entry point that builds the container, logs what the configured organization's manifest
 * asks to install and uninstall, then writes each folder watcher's change events to the console
 * until Ctrl+C. The container is handed to AppContext before anything is resolved, and it is
 * disposed before the log is flushed.
 */
using App.Interfaces;
using Autofac;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace App
{
    public static class Program
    {
        public static void Main()
        {
            // Set before the container is built, because AppModule hands out Log.Logger as the
            // ILogger singleton.
            Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();

            var builder = new ContainerBuilder();
            builder.RegisterModule<AppModule>();
            AppContext.SetContainer(builder.Build());

            var container = AppContext.Container;
            var organizationKey = container.Resolve<IConfigurationService>().Get().OrganizationKey;
            var updateManifestService = container.Resolve<IUpdateManifestService>();

            // Select keeps only each item's Key, so the log lists names rather than whole objects.
            Log.Information("Plugins to install: {Plugins}",
                updateManifestService.GetPluginsToInstall(organizationKey).Select(item => item.Key));
            Log.Information("Plugins to uninstall: {Plugins}",
                updateManifestService.GetPluginsToUninstall(organizationKey).Select(item => item.Key));
            Log.Information("Windows services to install: {Services}",
                updateManifestService.GetWindowsServicesToInstall(organizationKey).Select(item => item.Key));
            Log.Information("Windows services to uninstall: {Services}",
                updateManifestService.GetWindowsServicesToUninstall(organizationKey).Select(item => item.Key));

            // Resolving the enumerable yields every registered watcher; only Changed is
            // subscribed, so created, deleted and renamed events are not logged here.
            foreach (var watcher in container.Resolve<IEnumerable<IFileSystemWatcherService>>())
            {
                var watcherName = watcher.GetType().Name;
                watcher.Changed.Subscribe(path => Log.Information("{Watcher}: {Path}", watcherName, path));
            }

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                // Cancelling stops Ctrl+C from ending the process at once, so the disposal below
                // still runs.
                e.Cancel = true;
                stopped.Set();
            };
            Log.Information("Watching for changes; press Ctrl+C to stop.");
            stopped.WaitOne();

            // Disposing the container disposes the disposable singletons it created, including the
            // watchers; flushing last sends any pending events to the console.
            container.Dispose();
            Log.CloseAndFlush();
        }
    }
}
