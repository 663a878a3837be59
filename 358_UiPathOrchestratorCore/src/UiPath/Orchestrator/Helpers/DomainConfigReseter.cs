/*
 * Points an AppDomain at a different configuration file for the lifetime of a using block. The
 * constructor saves the current APP_CONFIG_FILE value, installs the new path and resets
 * ConfigurationManager's cached state. Dispose restores the saved value and resets again.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Reflection;

namespace UiPath.Orchestrator.Helpers
{
    public sealed class DomainConfigReseter : IDisposable
    {
        private const string ConfigKey = "APP_CONFIG_FILE";

        private const BindingFlags NonPublicAndStatic =
            BindingFlags.Static | BindingFlags.NonPublic;

        private readonly AppDomain _domain;
        private readonly object _oldConfig;

        public DomainConfigReseter(AppDomain domain, string configPath)
        {
            _domain = domain;
            _oldConfig = _domain.GetData(ConfigKey);
            _domain.SetData(ConfigKey, configPath);
            ResetConfigMechanism();
        }

        public void Dispose()
        {
            _domain.SetData(ConfigKey, _oldConfig);
            ResetConfigMechanism();
        }

        /// <summary>
        /// Clears three non-public static fields through reflection so the next configuration read
        /// reloads from the current path. Each step uses null-conditional access, so a field or
        /// type that is not found is skipped without error.
        /// </summary>
        private static void ResetConfigMechanism()
        {
            // reset all state flags
            typeof(ConfigurationManager)
                .GetField("s_initState", NonPublicAndStatic)
                ?.SetValue(null, 0);

            typeof(ConfigurationManager)
                .GetField("s_configSystem", NonPublicAndStatic)
                ?.SetValue(null, null);

            typeof(ConfigurationManager).Assembly.GetTypes()
                .FirstOrDefault(x => x.FullName == "System.Configuration.ClientConfigPaths")
                ?.GetField("s_current", NonPublicAndStatic)
                ?.SetValue(null, null);
        }
    }
}
