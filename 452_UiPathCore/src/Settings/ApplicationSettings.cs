/*
 * Static entry point for reading app settings, secure settings and connection strings. Every read
 * goes through GetSetting. GetSetting uses the ISettingsProvider registered in the IoC container
 * when there is one, and otherwise reads the application configuration file.
 */
using System;
using Abp.Dependency;

namespace UiPath.Core.Settings
{
    public static class ApplicationSettings
    {
        /// <summary>
        /// The resolved provider is released once the call ends, by disposing its wrapper. The
        /// configuration fallback is created anew on each call. A null settingsFunc yields null on
        /// both paths.
        /// </summary>
        public static string GetSetting(string appSettingsKey, Func<string, ISettingsProvider, string> settingsFunc)
        {
            string value;

            if (IocManager.Instance.IocContainer.Kernel.HasComponent(typeof(ISettingsProvider)))
            {
                using (var settingsProvider = IocManager.Instance.ResolveAsDisposable<ISettingsProvider>())
                {
                    value = settingsFunc?.Invoke(appSettingsKey, settingsProvider.Object);
                }
            }
            else
            {
                var configProvider = new SettingsProviderFromConfig();
                return settingsFunc?.Invoke(appSettingsKey, configProvider);
            }
            return value;
        }
        
        public static string GetAppSettingsValue(string appSettingsKey)
        {
            return GetSetting(appSettingsKey, (key, provider) => provider.GetAppSettingsValue(key));
        }

        public static string GetSecureAppSettingsValue(string appSettingsKey)
        {
            return GetSetting(appSettingsKey, (key, provider) => provider.GetSecureAppSettingsValue(key));
        }

        public static string GetConnectionString(string connectionStringKey = "Default")
        {
            return GetSetting(connectionStringKey, (key, provider) => provider.GetConnectionString(key));
        }
        
        /// <summary>
        /// Reads the connection string named Default.
        /// </summary>
        public static string DefaultConnectionString => GetConnectionString(SettingsProviderFromConfig.DefaultConnectionStringKeyName);
    }
}
