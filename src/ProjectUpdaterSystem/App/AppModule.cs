/*
 * Scans this assembly for classes declared directly in App.Services and registers each as one
 * shared instance under its own type and every interface it implements, so resolving an interface
 * or the class gives the same object. Factory registrations then add the logger, an in-memory
 * cache service, the update-system client built from the UpdateSystemUrl app setting, and the
 * terminal service. Program and the tests both build their containers from this module alone.
 */
using App.Interfaces;
using Autofac;
using Clients.UpdateSystem;
using Clients.UpdateSystem.Interfaces;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Serilog;
using System.Configuration;
using System.IO;
using Terminal.Sdk;
using Terminal.Sdk.Interfaces;

namespace App
{
    /// <summary>
    /// Registers the services of the update system, the folder watchers and the clients they use.
    /// </summary>
    public class AppModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // The match is on the exact namespace, so a class in a namespace nested below
            // App.Services is not registered.
            builder.RegisterAssemblyTypes(ThisAssembly)
                .Where(type => type.Namespace == "App.Services")
                .AsSelf()
                .AsImplementedInterfaces()
                .SingleInstance();

            // Log.Logger is read once, at the first resolve, and then kept, so it must be assigned
            // before anything resolves ILogger, as Program and TestApp do.
            builder.Register(context => Log.Logger).As<ILogger>().SingleInstance();
            builder.Register(context => new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions()))))
                .As<IAppCache>()
                .SingleInstance();
            builder.Register(context => new ComponentClient(ConfigurationManager.AppSettings["UpdateSystemUrl"]))
                .As<IComponentClient>()
                .SingleInstance();
            // The terminal folder is the Terminal subfolder of the root given by
            // IUpdaterPathService, which the scan above registers.
            builder.Register(context => new TerminalService(
                    Path.Combine(context.Resolve<IUpdaterPathService>().RootFolderPath, "Terminal")))
                .As<ITerminalService>()
                .SingleInstance();
        }
    }
}
