/*
 * Reads the plugin secure store settings. The secure store setting comes back null when it is not
 * set, while the path falls back to the plugins folder.
 */
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.PluginBootstrap
{
    public static class SettingsProviderExtensions
    {
        private const string DefaultPluginFolder = "plugins";

        public static string GetPluginSecureStores(this ISettingsProvider provider) =>
            provider.Get("Plugins.SecureStores", defaultValue: null);

        public static string GetPluginSecureStoresPath(this ISettingsProvider provider) =>
            provider.Get("Plugins.SecureStores.Path", defaultValue: DefaultPluginFolder);
    }
}
