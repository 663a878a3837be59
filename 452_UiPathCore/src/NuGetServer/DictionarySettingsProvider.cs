/*
 * Adapts a fixed dictionary of boolean flags to the NuGet server settings interface.
 */
using System.Collections.Generic;
using NuGet.Server.Core.Infrastructure;

namespace UiPath.Core.NuGetServer
{
    public class DictionarySettingsProvider : ISettingsProvider
    {
        private readonly Dictionary<string, bool> _settings;

        public DictionarySettingsProvider(Dictionary<string,bool> settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// A key missing from the dictionary yields the caller's defaultValue. Key matching follows
        /// the dictionary's own comparer.
        /// </summary>
        public bool GetBoolSetting(string key, bool defaultValue)
        {
            if (!_settings.ContainsKey(key))
            {
                return defaultValue;
            }

            return _settings[key];
        }
    }
}
