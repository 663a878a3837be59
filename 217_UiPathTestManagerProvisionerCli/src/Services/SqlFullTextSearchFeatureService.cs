/*
 * Enables or disables SQL full-text search in the database and records the matching search
 * provider in settings. Each public method validates the parameters, resolves the connection
 * string, calls the database service, and then writes the provider to the feature settings file or
 * the app settings file. TryEnableWithFallbackAsync first asks the database whether full-text
 * search is supported, and records the built-in provider instead when it is not. Every path
 * returns 0.
 */
using System.IO.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Parameters;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManager.Provisioner.Cli.Services;

public class SqlFullTextSearchFeatureService: IFeatureService<SqlFullTextSearchFeatureCommandParameters>
{
    private readonly IFileSystem _fileSystem;
    private readonly IAppSettingsService _appSettingsService;
    private readonly IDatabaseService _databaseService;
    private readonly IFileService _fileService;

    public SqlFullTextSearchFeatureService(IFileSystem fileSystem, IAppSettingsService appSettingsService, IDatabaseService databaseService, IFileService fileService)
    {
        _fileSystem = fileSystem;
        _appSettingsService = appSettingsService;
        _databaseService = databaseService;
        _fileService = fileService;
    }

    public Task<int> EnableAsync(SqlFullTextSearchFeatureCommandParameters parameters)
    {
        parameters.Validate(_fileSystem);
        return EnableSqlFullTextFeatureAsync(parameters);
    }
    
    public Task<int> DisableAsync(SqlFullTextSearchFeatureCommandParameters parameters)
    {
        parameters.Validate(_fileSystem);
        var connectionString = GetConnectionString(parameters);
        _databaseService.DisableFullTextSearch(connectionString);
        // Built_in is recorded only after the database call. If that call throws, no settings are
        // written.
        SetSearchProviderInAppSettings(SearchProvider.Built_in, parameters);

        return Task.FromResult(0);
    }

    public async Task<int> TryEnableWithFallbackAsync(SqlFullTextSearchFeatureCommandParameters parameters)
    {
        parameters.Validate(_fileSystem);
        
        // This check runs before the database is contacted, so a missing output path fails without
        // opening a connection.
        if (string.IsNullOrWhiteSpace(parameters.AppSettingsPath) && string.IsNullOrWhiteSpace(parameters.FeatureSettingsPath))
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_AND_FEATURE_SETTINGS_PATH_NOT_FOUND);
        }

        // Example: on a database without full-text support, EnableFullTextSearch is never called
        // and Built_in is written.
        if (await _databaseService.HasSupportForFullTextSearchAsync(GetConnectionString(parameters)))
        {
            return await EnableSqlFullTextFeatureAsync(parameters);
        }
        SetSearchProviderInAppSettings(SearchProvider.Built_in, parameters);

        return await Task.FromResult(0);
    }

    private Task<int> EnableSqlFullTextFeatureAsync(SqlFullTextSearchFeatureCommandParameters parameters)
    {
        var connectionString = GetConnectionString(parameters);
        _databaseService.EnableFullTextSearch(connectionString);
        SetSearchProviderInAppSettings(SearchProvider.Sql, parameters);

        return Task.FromResult(0);
    }

    private void SetSearchProviderInAppSettings(SearchProvider searchProvider, SqlFullTextSearchFeatureCommandParameters parameters)
    {
        // Validation rejects setting both paths, so one target is written. With neither path set,
        // nothing is recorded.
        if (!string.IsNullOrWhiteSpace(parameters.FeatureSettingsPath))
        {
            var searchConfig = new SearchConfiguration { SearchProvider = searchProvider };
            WriteSearchSettingsToFile(searchConfig, parameters.FeatureSettingsPath);
        }
        
        if (string.IsNullOrWhiteSpace(parameters.AppSettingsPath))
        {
            return;
        }

        var appSettings = _appSettingsService.ReadAppSettingsFromFile<AppSettings>(parameters.AppSettingsPath);
        // The whole app settings file is read and rewritten to change this one value, and the read
        // settings must contain a Search section.
        appSettings.Search.SearchProvider = searchProvider;
        _appSettingsService.WriteAppSettingsToFile(appSettings, parameters.AppSettingsPath);
    }

    private void WriteSearchSettingsToFile(SearchConfiguration searchConfiguration, string searchSettingsPath)
    {
        try
        {
            // The file holds a JSON object with a single AppSettings property wrapping the
            // serialized search configuration. Any write failure is replaced by the not-writable
            // error code.
            _fileSystem.File.WriteAllText(searchSettingsPath, JObject.FromObject(new { AppSettings = searchConfiguration }).ToString());
        }
        catch (Exception)
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_FEATURE_SETTINGS_PATH_NOT_WRITABLE);
        }
    }
    
    private string GetConnectionString(SqlFullTextSearchFeatureCommandParameters parameters)
    {
        // Priority is the connection string file, then the literal ConnectionString, then the
        // value read from AppSettingsPath. A failed file read becomes the not-readable error code.
        if (!string.IsNullOrWhiteSpace(parameters.ConnectionStringFile))
        {
            try
            {
                return _fileService.ReadFileContent(parameters.ConnectionStringFile);
            }
            catch (Exception)
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_CONN_STR_FILE_PATH_NOT_READABLE);
            }
        }

        if (!string.IsNullOrEmpty(parameters.ConnectionString))
        {
            return parameters.ConnectionString;
        }
        
        return _appSettingsService.GetConnectionString(parameters.AppSettingsPath);
    }
}
