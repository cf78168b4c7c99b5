/*
 * Decides which plugins and Windows services to install or remove, based on an update manifest.
 * GetUpdateManifest prefers a manifest embedded in the configuration. Otherwise it fetches one
 * from the component client for the organization key, inserts a fixed system plugin entry when
 * absent and caches the result for five minutes. The four public methods split the manifest's
 * lists by the Delete flag and return an empty sequence when no manifest or list is available.
 */
using App.Interfaces;
using Clients.UpdateSystem.Interfaces;
using Clients.UpdateSystem.Models;
using LazyCache;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Caching.Memory;

namespace App.Services
{
    public class UpdateManifestService : IUpdateManifestService
    {
        private readonly IComponentClient _componentClient;
        private readonly IConfigurationService _configurationService;
        private readonly IAppCache _appCache;
        private readonly ILogger _logger;

        public UpdateManifestService(
            IComponentClient componentClient,
            IConfigurationService configurationService,
            IAppCache appCache,
            ILogger logger)
        {
            this._logger = logger;
            this._componentClient = componentClient;
            this._configurationService = configurationService;
            this._appCache = appCache;
        }

        public IEnumerable<IikoPlugin> GetPluginsToInstall(string organizationKey)
        {
            // Delete false means install and Delete true means uninstall; each call reruns
            // GetUpdateManifest, so the config and cache are consulted every time.
            return GetUpdateManifest(organizationKey)?.IikoPlugins?.Where(item => item.Delete == false)
                ?? Enumerable.Empty<IikoPlugin>();
        }

        public IEnumerable<IikoPlugin> GetPluginsToUninstall(string organizationKey)
        {
            return GetUpdateManifest(organizationKey)?.IikoPlugins?.Where(item => item.Delete == true)
                ?? Enumerable.Empty<IikoPlugin>();
        }

        public IEnumerable<WindowsService> GetWindowsServicesToInstall(string organizationKey)
        {
            return GetUpdateManifest(organizationKey)?.WindowsServices?.Where(item => item.Delete == false)
                ?? Enumerable.Empty<WindowsService>();
        }

        public IEnumerable<WindowsService> GetWindowsServicesToUninstall(string organizationKey)
        {
            return GetUpdateManifest(organizationKey)?.WindowsServices?.Where(item => item.Delete == true)
                ?? Enumerable.Empty<WindowsService>();
        }

        internal void TryAddSystemPluginToManifest(UpdateManifest updateManifest)
        {
            try
            {
                var plugins = updateManifest.IikoPlugins.ToList();
                var systemPluginKey = "Braleria.System";

                // Matching is by key only, so a manifest that already lists the system plugin at
                // any version or path keeps its own entry.
                if (!plugins.Any(item => item.Key == systemPluginKey))
                {
                    updateManifest.IikoPlugins.Add(new IikoPlugin
                    {
                        Delete = false,
                        Key = systemPluginKey,
                        Path = "iiko/iiko-braleria-system/plugin/official/",
                        SpecificVersion = false,
                        Version = "0.1.0"
                    });
                }
            }
            catch (Exception ex)
            {
                _logger.Error(exception: ex, ex.Message);
            }
        }

        internal UpdateManifest GetUpdateManifest(string organizationKey)
        {
            var config = _configurationService.Get();

            try
            {
                if (config?.UpdateManifest != null)
                {
                    // An embedded manifest wins over any organization key and is returned as is,
                    // without the system plugin entry.
                    return config.UpdateManifest;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);
            }

            try
            {
                // A non-blank key in the config overrides the argument: called with "A" while the
                // config holds "B", the manifest is looked up and fetched for "B" under cache key
                // UpdateManifestB.
                if (!string.IsNullOrWhiteSpace(config?.OrganizationKey))
                {
                    organizationKey = config.OrganizationKey;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);
            }

            var cacheKey = $"UpdateManifest{organizationKey}";

            var result = _appCache.Get<UpdateManifest>(cacheKey);

            if (result != null)
            {
                return result;
            }
            else
            {
                var resp = _componentClient.GetUpdateManifest(organizationKey);

                if (resp?.IsSuccessful != true || resp.Data == null)
                {
                    // Failed or empty responses are not cached, so the next call asks the client
                    // again.
                    return null;
                }

                this.TryAddSystemPluginToManifest(resp.Data);

                // GetOrAdd returns any entry another caller stored under the same key in the
                // meantime, rather than this response.
                return
                    _appCache.GetOrAdd(
                        cacheKey,
                        (entry) => resp.Data,
                        new MemoryCacheEntryOptions
                        {
                            AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(5),
                        });
            }
        }
    }
}
