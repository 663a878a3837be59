using System.IO.Abstractions;
using Newtonsoft.Json;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.DTOs.Interfaces;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManager.Provisioner.Cli.Services;

/// <summary>
/// Reads and writes the settings files as JSON through the file system abstraction.
/// </summary>
public class AppSettingsService : IAppSettingsService
{
    private readonly IFileSystem _fileSystem;

    public AppSettingsService(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public T ReadAppSettingsFromFile<T>(string appSettingsPath) where T : IAppSettings
    {
        if (string.IsNullOrEmpty(appSettingsPath) || !_fileSystem.File.Exists(appSettingsPath))
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_PATH_NOT_FOUND);
        }

        try
        {
            return JsonConvert.DeserializeObject<T>(_fileSystem.File.ReadAllText(appSettingsPath));
        }
        catch (Exception e)
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_PATH_NOT_READABLE, e);
        }
    }

    public void WriteAppSettingsToFile<T>(T appSettings, string appSettingsPath) where T : IAppSettings
    {
        try
        {
            _fileSystem.File.WriteAllText(appSettingsPath, JsonConvert.SerializeObject(appSettings, Formatting.Indented));
        }
        catch (Exception e)
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_PATH_NOT_WRITABLE, e);
        }
    }

    public async Task ApplyChangesAsync(string appSettingsPath, Func<AppSettings, Task<bool>> changesToApply)
    {
        var appSettings = ReadAppSettingsFromFile<AppSettings>(appSettingsPath);

        if (await changesToApply(appSettings))
        {
            WriteAppSettingsToFile(appSettings, appSettingsPath);
        }
    }

    /// <summary>
    /// appsettings.json gives appsettings.protected.json in the same folder.
    /// </summary>
    public string GetAppSettingsProtectedPath(string appSettingsPath) =>
        _fileSystem.Path.Combine(_fileSystem.Path.GetDirectoryName(appSettingsPath) ?? string.Empty,
            $"{_fileSystem.Path.GetFileNameWithoutExtension(appSettingsPath)}.protected{_fileSystem.Path.GetExtension(appSettingsPath)}");

    public string GetConnectionString(string appSettingsPath)
    {
        var connectionString = ReadAppSettingsFromFile<AppSettings>(appSettingsPath).Database?.ConnectionStrings?.TestManagementHub;

        return string.IsNullOrEmpty(connectionString)
            ? throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_CONN_STRING_NOT_FOUND)
            : connectionString;
    }

    public SearchProvider GetSearchProvider(string appSettingsPath) =>
        ReadAppSettingsFromFile<AppSettings>(appSettingsPath).Search?.SearchProvider ?? SearchProvider.None;

    /// <summary>
    /// Without a settings file there is no tenant: the update command asks even when it was given
    /// a connection string alone.
    /// </summary>
    public Guid? GetTenantId(string appSettingsPath)
    {
        if (string.IsNullOrEmpty(appSettingsPath))
        {
            return null;
        }

        var tenantKey = ReadAppSettingsFromFile<AppSettings>(appSettingsPath).IdentityServer?.GetDefaultTenantKey() ?? Guid.Empty;

        return tenantKey == Guid.Empty ? null : tenantKey;
    }

    public string GetStorageBucketFromAppSettings(string appSettingsPath)
    {
        var bucketName = ReadAppSettingsFromFile<AppSettings>(appSettingsPath).Storage?.BucketName;

        return string.IsNullOrEmpty(bucketName)
            ? throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_BUCKET_NOT_FOUND)
            : bucketName;
    }
}
