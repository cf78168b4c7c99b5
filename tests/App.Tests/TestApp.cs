/*
 * Gives each test its own container and records every log event the test emits. Tests run one at a
 * time, as the assembly attribute sets, because they share the output folder's config file, the
 * terminal folder and the static Log.Logger.
 */
using Autofac;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>
    /// Builds the container from AppModule as Program does, over a root folder cleared of earlier runs' files.
    /// </summary>
    internal class TestApp : ILogEventSink, IDisposable
    {
        public static readonly string RootFolderPath = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string ConfigFilePath = Path.Combine(RootFolderPath, "updater_config.json");
        public static readonly string TerminalFolderPath = Path.Combine(RootFolderPath, "Terminal");

        public List<LogEvent> Events { get; } = new List<LogEvent>();

        public IContainer Container { get; }

        public TestApp(string configJson = null)
        {
            File.Delete(ConfigFilePath);
            if (Directory.Exists(TerminalFolderPath))
            {
                Directory.Delete(TerminalFolderPath, true);
            }
            // Null leaves no config file, so the service starts from its defaults; any other text
            // is written as is, even text that is not JSON.
            if (configJson != null)
            {
                File.WriteAllText(ConfigFilePath, configJson);
            }

            // The sink is installed before building because AppModule keeps the Log.Logger it
            // first sees.
            Log.Logger = new LoggerConfiguration().WriteTo.Sink(this).CreateLogger();
            var builder = new ContainerBuilder();
            builder.RegisterModule<AppModule>();
            Container = builder.Build();
        }

        public static bool WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times, 100 ms apart, about ten seconds in all, then checks once more
            // so a late success still counts.
            for (var attempt = 0; attempt < 100 && !condition(); attempt++)
            {
                Thread.Sleep(100);
            }

            return condition();
        }

        public void Emit(LogEvent logEvent)
        {
            // Emit can be called from several threads at once, so adding is locked.
            lock (Events)
            {
                Events.Add(logEvent);
            }
        }

        public void Dispose()
        {
            Container.Dispose();
        }
    }
}
