using System;
using System.Threading.Tasks;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.DTOs.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManager.Provisioner.Cli.Services.Interfaces;

public interface IAppSettingsService
{
    /// <summary>
    /// Read the appsettings into an object.
    /// </summary>
    /// <typeparam name="T">The appsettings type we want to read</typeparam>
    /// <param name="appSettingsPath">The appsettings file path</param>
    /// <returns>The appsettings object</returns>
    T ReadAppSettingsFromFile<T>(string appSettingsPath)
        where T : IAppSettings;
    /// <summary>
    /// Saves the appsettings/ results after a command execution, to a file
    /// </summary>
    /// <typeparam name="T">The appsettings type we want to save</typeparam>
    /// <param name="appSettings">The appsettings object</param>
    /// <param name="appSettingsPath">The appsettings file path</param>
    void WriteAppSettingsToFile<T>(T appSettings, string appSettingsPath)
        where T : IAppSettings;

    /// <summary>
    /// Loads the appsettings file and workwith it in the given delegate and then save back the changes
    /// </summary>
    /// <param name="appSettingsPath"></param>
    /// <param name="changesToApply"></param>
    /// <returns></returns>
    Task ApplyChangesAsync(string appSettingsPath, Func<AppSettings, Task<bool>> changesToApply);

    /// <summary>
    /// The protected settings sit at a path derived from the plain settings path.
    /// </summary>
    string GetAppSettingsProtectedPath(string appSettingsPath);
    /// <summary>
    /// Each getter reads the settings file on its own; none shares a cached copy.
    /// </summary>
    string GetConnectionString(string appSettingsPath);
    SearchProvider GetSearchProvider(string appSettingsPath);
    /// <summary>
    /// Null when the settings hold no tenant id.
    /// </summary>
    Guid? GetTenantId(string appSettingsPath);

    string GetStorageBucketFromAppSettings(string appSettingsPath);
}
