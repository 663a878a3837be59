/*
 * Supplies settings for setup from a configuration file opened at a given path, plus an in-memory
 * table of connection strings. The constructor reads appSettings and an optional secureAppSettings
 * section once. With a null or empty path both stay null, so every lookup of them returns null or
 * nothing. Connection strings never come from the file: they exist only after SetConnectionString
 * stores them, and GetConnectionString reads them back.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.Configuration
{
    public class SetupAppSettingsProvider : ISettingsProvider
    {
        private readonly KeyValueConfigurationCollection _appSettings;
        private readonly KeyValueConfigurationCollection _secureAppSettings;
        /// <summary>
        /// Keys compare without regard to case, so "Default" and "default" name the same entry.
        /// </summary>
        private readonly IDictionary<string, string> _connectionStrings;

        public SetupAppSettingsProvider(string webConfigPath)
        {
            _connectionStrings = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            if (!string.IsNullOrEmpty(webConfigPath))
            {
                var map = new ExeConfigurationFileMap { ExeConfigFilename = webConfigPath };
                var configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                _appSettings = configuration.AppSettings.Settings;
                // Null when the file has no secureAppSettings section or the section is not an
                // AppSettingsSection; GetSecureAppSettingsValue then returns null.
                _secureAppSettings = (configuration.Sections["secureAppSettings"] as AppSettingsSection)?.Settings;
            }
        }

        public void SetConnectionString(string name, string connectionString)
        {
            // A null value deletes the entry, so later lookups of that name throw; an empty string
            // is stored and later reads back as null.
            if (connectionString == null)
            {
                if (_connectionStrings.ContainsKey(name))
                {
                    _connectionStrings.Remove(name);
                }
            }
            else
            {
                _connectionStrings[name] = connectionString;
            }
        }

        public string GetAppSettingsValue(string key)
        {
            return _appSettings?[key]?.Value;
        }

        public string GetSecureAppSettingsValue(string key)
        {
            return _secureAppSettings?[key]?.Value;
        }

        public string GetConnectionString(string connectionStringName)
        {
            string BuildConnectionString(string name, string connectionString)
            {
                // Empty or whitespace values come back as null rather than an error, e.g. a stored
                // "" for "Insights" yields null.
                return string.IsNullOrWhiteSpace(connectionString) ? null :
                    new ConnectionStringSettings(name, connectionString, "System.Data.SqlClient").ConnectionString;
            }

            if (_connectionStrings.TryGetValue(connectionStringName, out var connectionString))
            {
                return BuildConnectionString(connectionStringName, connectionString);
            }

            // Names that were never set, or were removed with a null value, end here.
            throw new NotSupportedException($"Can not provide ConnectionString for name {connectionStringName}.");
        }

        public IEnumerable<KeyValuePair<string, string>> GetAppSettings()
        {
            if (_appSettings is null)
            {
                yield break;
            }

            foreach (var key in _appSettings.AllKeys)
            {
                // Each value goes through GetAppSettingsValue, so a key listed without a value
                // element yields a null value.
                yield return new KeyValuePair<string, string>(key, GetAppSettingsValue(key));
            }
        }
    }
}
