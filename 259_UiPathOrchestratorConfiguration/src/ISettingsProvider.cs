/*
 * Read access to application settings, secure settings and connection strings, by key.
 */
using System.Collections.Generic;

namespace UiPath.Orchestrator.Configuration
{
    public interface ISettingsProvider
    {
        string GetAppSettingsValue(string key);
        string GetSecureAppSettingsValue(string key);
        string GetConnectionString(string connectionStringName);
        IEnumerable<KeyValuePair<string, string>> GetAppSettings();
    }
}
