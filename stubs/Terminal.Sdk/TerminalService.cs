// Stand-in for the terminal server's SDK (Terminal.Sdk), which no package registry serves.
// The terminal's attributes are kept in attributes.json in its folder; a config.json written into
// that folder plays the config that the terminal server pushes, and is handed to the handlers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Terminal.Sdk.Interfaces;
using Terminal.Sdk.Models;

namespace Terminal.Sdk
{
    public class TerminalService : ITerminalService, IDisposable
    {
        private const string AttributesFileName = "attributes.json";
        private const string ConfigFileName = "config.json";

        private readonly object _sync = new object(); // the watcher raises its events on several threads
        private readonly string _attributesFilePath;
        private readonly FileSystemWatcher _watcher;

        public TerminalService(string folderPath)
        {
            Directory.CreateDirectory(folderPath);
            _attributesFilePath = Path.Combine(folderPath, AttributesFileName);
            _watcher = new FileSystemWatcher(folderPath, ConfigFileName) { EnableRaisingEvents = true };
        }

        public void OnConfigUpdated<T>(Action<T> handler)
        {
            FileSystemEventHandler onWritten = (sender, e) =>
            {
                lock (_sync)
                {
                    T config;
                    try
                    {
                        config = JsonConvert.DeserializeObject<T>(File.ReadAllText(e.FullPath));
                    }
                    catch (Exception)
                    {
                        return; // still being written: the next event hands it on
                    }

                    if (config != null)
                    {
                        handler(config);
                    }
                }
            };
            _watcher.Created += onWritten;
            _watcher.Changed += onWritten;
        }

        public Task UpdateAttributesAsync(IEnumerable<UpdateAttributeBody> attributes)
        {
            lock (_sync)
            {
                var stored = File.Exists(_attributesFilePath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_attributesFilePath))
                    : new Dictionary<string, string>();

                foreach (var attribute in attributes)
                {
                    stored[attribute.Key] = attribute.Value;
                }

                File.WriteAllText(_attributesFilePath, JsonConvert.SerializeObject(stored, Formatting.Indented));
            }

            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _watcher.Dispose();
        }
    }
}
