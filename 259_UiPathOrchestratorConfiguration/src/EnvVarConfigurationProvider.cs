using System;
using System.Collections;
using Microsoft.Extensions.Configuration;

namespace UiPath.Orchestrator.Configuration
{
    /// <summary>
    /// Reads the environment variables whose names start with the prefix (any case) into the
    /// section: with the prefix "P:Dev:appSettings:", "P:Dev:appSettings:Key" becomes
    /// "appSettings:Key".
    /// </summary>
    public class EnvVarConfigurationProvider : ConfigurationProvider
    {
        private readonly string _prefix;
        private readonly string _sectionName;

        public EnvVarConfigurationProvider(string prefix, string sectionName)
        {
            _prefix = prefix;
            _sectionName = sectionName;
        }

        public override void Load()
        {
            Data.Clear();
            foreach (DictionaryEntry variable in Environment.GetEnvironmentVariables())
            {
                var name = (string)variable.Key;
                if (name.Length > _prefix.Length && name.StartsWith(_prefix, StringComparison.OrdinalIgnoreCase))
                    Data[_sectionName + ConfigurationPath.KeyDelimiter + name.Substring(_prefix.Length)] = (string)variable.Value;
            }
        }
    }
}
