/*
 * Reads app settings, secure app settings and named connection strings.
 */
namespace UiPath.Core.Settings
{
    public interface ISettingsProvider
    {
        string GetAppSettingsValue(string key);

        string GetSecureAppSettingsValue(string key);
        string GetConnectionString(string connectionStringName);
    }
}
