/*
 * Keeps the updater's settings as indented JSON in updater_config.json under the updater root
 * folder. Get serves the config from an in-memory cache for up to ten minutes and loads it from
 * disk on a miss. Load fills in missing folder paths or writes a fresh default file. Every write
 * goes through Save, which rewrites the file, drops the cached copy and pushes the organization
 * key to the terminal service.
 */
using App.Interfaces;
using App.Models.Config;
using LazyCache;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Serilog;
using System;
using System.IO;
using System.Linq;
using Terminal.Sdk.Interfaces;
using Terminal.Sdk.Models;

namespace App.Services
{
    public class ConfigurationService : IConfigurationService
    {
        private const string ConfigFileName = "updater_config.json";
        private readonly string _configFilePath;
        private readonly IUpdaterPathService _updaterPathService;
        private readonly ITerminalService _terminalService;
        private readonly IFrontPathService _frontPathService;
        private readonly IAppCache _appCache;
        private readonly ILogger _logger;
        private int _lastConfigHashCode;

        public ConfigurationService(
            IUpdaterPathService updaterPathService,
            ITerminalService terminalService,
            IFrontPathService frontPathService,
            IAppCache appCache,
            ILogger logger)
        {
            _updaterPathService = updaterPathService;
            _terminalService = terminalService;
            _frontPathService = frontPathService;
            _appCache = appCache;
            _logger = logger;

            _configFilePath = Path.Combine(_updaterPathService.RootFolderPath, ConfigFileName);

            // Once registered, every config pushed through the terminal service is persisted via
            // Save, so the next Get reloads it from disk.
            _terminalService.OnConfigUpdated<UpdaterConfig>(OnRemoteConfigUpdated);
        }

        public UpdaterConfig Get()
        {
            var memoryOptions = new MemoryCacheEntryOptions()
            {
                AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(10)
            };

            // The cache key is the file name; on a miss Load runs, and whatever it returns, even
            // the empty fallback after an error, stays cached until the ten-minute expiry or the
            // next Save.
            var config = _appCache.GetOrAdd<UpdaterConfig>(
                ConfigFileName,
                () => this.Load(),
                memoryOptions);

            var configHashCode = config.GetHashCode();

            if (configHashCode != _lastConfigHashCode)
            {
                _lastConfigHashCode = configHashCode;
            }

            return config;
        }

        public void Save(UpdaterConfig config)
        {
            try
            {
                File.WriteAllText(_configFilePath, JsonConvert.SerializeObject(config, Formatting.Indented));
                // The entry is removed after the write so the next Get rereads the file instead of
                // serving the previous config for up to ten minutes.
                _appCache.Remove(ConfigFileName);
                _terminalService
                    .UpdateAttributesAsync(new[]
                    {
                        new UpdateAttributeBody
                        {
                            // The value falls back to a fixed demo key when the config or its
                            // organization key is null or blank; Wait blocks until the terminal
                            // service call finishes.
                            Key = "Organization.Key",
                            Value = string.IsNullOrWhiteSpace(config?.OrganizationKey)
                                ? "demo_org_focus_group"
                                : config.OrganizationKey
                        },
                    }).Wait();
            }
            catch (Exception ex)
            {
                // Failures of the write or the attribute update are logged at Information level
                // and not rethrown, so callers cannot tell that a save failed.
                _logger.Information(exception: ex, "An error occurred while saving the config: {ErrorMessage}", ex.Message);
            }
        }

        public UpdaterConfig Load()
        {
            try
            {
                if (File.Exists(_configFilePath))
                {
                    var config = JsonConvert.DeserializeObject<UpdaterConfig>(File.ReadAllText(_configFilePath));

                    // Each missing folder path is filled from GetDefault and saved on its own, so
                    // a file missing both paths is written twice.
                    if (string.IsNullOrWhiteSpace(config.IikoCashServerFolderPath))
                    {
                        config.IikoCashServerFolderPath = this.GetDefault().IikoCashServerFolderPath;
                        this.Save(config);
                    }

                    if (string.IsNullOrWhiteSpace(config.IikoPluginsFolderPath))
                    {
                        config.IikoPluginsFolderPath = this.GetDefault().IikoPluginsFolderPath;
                        this.Save(config);
                    }

                    return config;
                }
                else
                {
                    var defaultConfig = this.GetDefault();
                    this.Save(defaultConfig);
                    return defaultConfig;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(exception: ex, "An error occurred while loading the update system config: {ErrorMessage}", ex.Message);
                // Any read or parse error yields an empty UpdaterConfig, not the defaults.
                return new UpdaterConfig();
            }
        }

        internal UpdaterConfig GetDefault()
        {
            // The defaults search for the plugins folder, take the first cash-server folder found
            // (or null if there is none) and turn hot update on.
            return new UpdaterConfig
            {
                IikoPluginsFolderPath = _frontPathService.SearchPluginsFolder(),
                IikoCashServerFolderPath = this._frontPathService.SearchCashServerFolders().FirstOrDefault(),
                HotUpdate = true,
                WorkersConfig = WorkersConfig.Default
            };
        }

        private void OnRemoteConfigUpdated(UpdaterConfig config)
        {
            this.Save(config);
        }
    }
}
