using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.PluginBootstrap
{
    /// <summary>
    /// Locates the secure store plugins named in "Plugins.SecureStores" (file names separated by
    /// comma or semicolon) in the plugins folder: pluginsPath when given, else the
    /// "Plugins.SecureStores.Path" setting. A relative folder is taken from the application base
    /// directory, so every file comes out absolute.
    /// </summary>
    public class SecureStorePluginsLocator : IPluginsLocator
    {
        private readonly string _pluginsPath;
        private readonly ISettingsProvider _settingsProvider;

        public SecureStorePluginsLocator(string pluginsPath, ISettingsProvider settingsProvider)
        {
            _pluginsPath = pluginsPath;
            _settingsProvider = settingsProvider;
        }

        public IEnumerable<string> GetPluginFiles()
        {
            var names = _settingsProvider.GetPluginSecureStores();
            if (string.IsNullOrWhiteSpace(names))
                return Enumerable.Empty<string>();

            var folder = string.IsNullOrWhiteSpace(_pluginsPath) ? _settingsProvider.GetPluginSecureStoresPath() : _pluginsPath;
            folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);

            return names.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(name => name.Trim())
                .Where(name => name.Length > 0)
                .Select(name => Path.GetFullPath(Path.Combine(folder, name)))
                .ToList();
        }
    }
}
