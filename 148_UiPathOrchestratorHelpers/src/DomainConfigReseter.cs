using System;
using System.Linq;
using System.Reflection;
using System.Configuration;

namespace UiPath.Orchestrator.Helpers
{
    public sealed class DomainConfigReseter : IDisposable
    {
        //A short list of known .NET implementation variables used to store and retrieve config file paths
        //per AppDomain: store a reference to the old value, temporarily change it, and revert it on Dispose.
        private const string ConfigKey = "APP_CONFIG_FILE";
        private const BindingFlags NonPublicAndStatic = BindingFlags.NonPublic | BindingFlags.Static;
        private readonly AppDomain _domain;
        private readonly object _oldConfig;
        
        public DomainConfigReseter(AppDomain domain, string configPath)
        {
            _domain = domain;
            // Keep the previous value, even null, so Dispose can put it back.
            _oldConfig = _domain.GetData(ConfigKey);
            _domain.SetData(ConfigKey, configPath);

            ResetConfigMechanism();
        }

        public void Dispose()
        {
            //reset the old setting, since we're leaving 
            _domain.SetData(ConfigKey, _oldConfig);
            // Reset again so reads after disposal use the original file.
            ResetConfigMechanism();
        }

        private static void ResetConfigMechanism()
        {
            // Setting the init state back to 0 makes ConfigurationManager treat itself as
            // uninitialized, so the next read rebuilds the config system from APP_CONFIG_FILE.
            typeof(ConfigurationManager)
                .GetField("s_initState", NonPublicAndStatic)
                ?.SetValue(null, 0);

            typeof(ConfigurationManager)
                .GetField("s_configSystem", NonPublicAndStatic)
                ?.SetValue(null, null);

            // ClientConfigPaths is looked up by name because it is not public; every step uses ?.
            // so a missing member is skipped silently and the reset is left partial.
            typeof(ConfigurationManager)
                .Assembly.GetTypes()
                .FirstOrDefault(x => x.FullName == "System.Configuration.ClientConfigPaths")
                ?.GetField("s_current", NonPublicAndStatic)
                ?.SetValue(null, null);
        }
    }
}
