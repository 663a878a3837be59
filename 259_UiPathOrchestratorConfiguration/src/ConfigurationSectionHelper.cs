using System;
using System.Configuration;

namespace UiPath.Orchestrator.Configuration
{
    /// <summary>
    /// Reads configuration sections of the application's own config file, or of the given one.
    /// </summary>
    public static class ConfigurationSectionHelper
    {
        public static Func<string, object> GetSectionFactory(string configFile = null)
        {
            if (string.IsNullOrEmpty(configFile))
            {
                return ConfigurationManager.GetSection;
            }

            var configuration = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = configFile },
                ConfigurationUserLevel.None);
            return sectionName => configuration.GetSection(sectionName);
        }
    }
}
