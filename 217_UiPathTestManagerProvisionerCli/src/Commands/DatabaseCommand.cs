/*
 * Builds the "database" command tree and runs its four subcommands: migrating up to a version,
 * printing the last applied migration, rolling back to a version, and moving stored data to a
 * destination bucket. Each handler validates its bound parameters against the file system,
 * resolves the connection string through ExtractConnectionString, then hands the work to the
 * database service. Failures become process exit codes: an ErrorCodeException reports its own
 * code, any other exception is printed and reported as ERR_UNCAUGHT, and success returns 0. After
 * a successful update, SQL Server full-text search is switched on when the app settings select the
 * SQL search provider.
 */
using System;
using System.CommandLine;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManager.Provisioner.Cli.Commands.Interfaces;
using UiPath.TestManager.Provisioner.Cli.Commands.Options;
using UiPath.TestManager.Provisioner.Cli.Parameters;
using UiPath.TestManager.Provisioner.Cli.Services;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;
using UiPath.TestManagementHub.Common.Helper;

namespace UiPath.TestManager.Provisioner.Cli.Commands;

public class DatabaseCommand : ICommandProvider
{
    /// <summary>
    /// Used only by the parameters' Validate calls; reading the connection-string and bucket files
    /// goes through _fileService instead.
    /// </summary>
    private readonly IFileSystem _fileSystem;
    private readonly IAppSettingsService _appSettingsService;
    private readonly IDatabaseService _databaseService;
    private readonly IFeatureService<SqlFullTextSearchFeatureCommandParameters> _sqlFullTextSearchFeatureService;
    /// <summary>
    /// Any exception it throws while reading a file is turned into a file-specific argument error
    /// code by the Extract methods.
    /// </summary>
    private readonly IFileService _fileService;

    public DatabaseCommand(
        IFileSystem fileSystem,
        IAppSettingsService appSettingsService,
        IDatabaseService databaseService,
        IFeatureService<SqlFullTextSearchFeatureCommandParameters> sqlFullTextSearchFeatureService,
        IFileService fileService)
    {
        _fileSystem = fileSystem;
        _appSettingsService = appSettingsService;
        _databaseService = databaseService;
        _sqlFullTextSearchFeatureService = sqlFullTextSearchFeatureService;
        _fileService = fileService;
    }

    /// <summary>
    /// All four subcommands share the connection-string and app-settings options. Rollback is the
    /// only one that passes true to WithDatabaseVersion, and only update and updateStorageLocation
    /// accept a connection-string file. Update is the only async handler, because it awaits the
    /// full-text search step.
    /// </summary>
    public Command GetCommand()
    {
        return new Command("database")
            .WithCommand(new Command("update")
                .WithConnectionString()
                .WithAppSettingsPath()
                .WithDatabaseVersion()
                .WithConnectionStringFile()
                .WithAsyncHandler<DatabaseUpdateCommandParameters>(UpdateAsync))
            .WithCommand(new Command("get-lastmigration")
                .WithConnectionString()
                .WithAppSettingsPath()
                .WithHandler<DatabaseCommandParameters>(GetLastMigration))
            .WithCommand(new Command("rollback")
                .WithConnectionString()
                .WithAppSettingsPath()
                .WithDatabaseVersion(true)
                .WithHandler<DatabaseRollbackCommandParameters>(Rollback))
            .WithCommand(new Command("updateStorageLocation")
                .WithConnectionString()
                .WithAppSettingsPath()
                .WithDatabaseVersion()
                .WithConnectionStringFile()
                .WithDestinationBucket()
                .WithDestinationBucketFile()
                .WithForceApply()
                .WithHandler<UpdateStorageLocationCommandParameters>(UpdateStorageLocation));
    }

    /// <summary>
    /// The connection string and bucket are both resolved before the service is called, so an
    /// unreadable file fails with its argument error before any database work starts. Unlike the
    /// other handlers, an unexpected exception is printed in full, with its type and stack trace,
    /// not just its message.
    /// </summary>
    private int UpdateStorageLocation(UpdateStorageLocationCommandParameters parameters)
    {
        try
        {
            parameters.Validate(_fileSystem);

            var connectionString = ExtractConnectionString(parameters);
            var destinationBucket = ExtractDestinationBucket(parameters);
            
            _databaseService.UpdateStorageLocation(connectionString, destinationBucket, parameters.ForceApply);
        }
        catch (ErrorCodeException error)
        {
            return error.WriteOutputAndReturn();
        }
        catch (Exception exception)
        {
            Console.WriteLine($"Uncaught exception: {exception}");
            return new ErrorCodeException(ErrorCodes.ERR_UNCAUGHT).WriteOutputAndReturn();
        }

        return 0;
    }

    private async Task<int> UpdateAsync(DatabaseUpdateCommandParameters parameters)
    {
        try
        {
            parameters.Validate(_fileSystem);
            var connectionString = ExtractConnectionString(parameters);

            // The tenant id is looked up even when no app-settings path was given. The message
            // below claims a tenant only when a path exists and a value came back.
            var tenantId = _appSettingsService.GetTenantId(parameters.AppSettingsPath);
            if (!string.IsNullOrEmpty(parameters.AppSettingsPath) && tenantId.HasValue)
            {
                Console.WriteLine($"Tenant info found in appsettings file {tenantId}");
            }
            else
            {
                Console.WriteLine($"No Tenant info found in appsettings file");
            }
            _databaseService.Update(connectionString, tenantId: null, parameters.Version);
            // Runs only after Update returns. If Update throws, control jumps to the catch blocks
            // and full-text search is never attempted. Exceptions from this step are handled by
            // the same catches.
            await ActivateSqlServerFullTextSearchIfPossible(parameters, connectionString);
        }
        catch (ErrorCodeException error)
        {
            return error.WriteOutputAndReturn();
        }
        catch (Exception exception)
        {
            Console.WriteLine($"Uncaught exception: {exception.Message}.");
            return new ErrorCodeException(ErrorCodes.ERR_UNCAUGHT).WriteOutputAndReturn();
        }

        return 0;
    }

    /// <summary>
    /// Does nothing without an app-settings path, because the search provider can only be read from
    /// that file. Otherwise it reads the file as DTOs.AppSettings and continues only when
    /// Search.SearchProvider is Sql.
    /// </summary>
    private async Task ActivateSqlServerFullTextSearchIfPossible(DatabaseUpdateCommandParameters parameters, string connectionString)
    {
        if (string.IsNullOrEmpty(parameters.AppSettingsPath))
        {
            return;
        }

        // AppSettings starts Search as a new instance, so a file with no Search section still
        // reaches the provider check, using the default configuration.
        var appSettingsConfig = _appSettingsService.ReadAppSettingsFromFile<DTOs.AppSettings>(parameters.AppSettingsPath);

        if (appSettingsConfig.Search.SearchProvider != SearchProvider.Sql)
        {
            return;
        }

        // this will fallback if needed.
        await _sqlFullTextSearchFeatureService.TryEnableWithFallbackAsync(
            new SqlFullTextSearchFeatureCommandParameters
            {
                AppSettingsPath = parameters.AppSettingsPath
            });
    }

    private int Rollback(DatabaseRollbackCommandParameters parameters)
    {
        try
        {
            parameters.Validate(_fileSystem);
            var connectionString = ExtractConnectionString(parameters);
            
            _databaseService.Rollback(connectionString, parameters.Version);
        }
        catch (ErrorCodeException error)
        {
            return error.WriteOutputAndReturn();
        }
        catch (Exception exception)
        {
            Console.WriteLine($"Uncaught exception: {exception.Message}.");
            return new ErrorCodeException(ErrorCodes.ERR_UNCAUGHT).WriteOutputAndReturn();
        }

        return 0;
    }

    /// <summary>
    /// The service's result is written to standard output and is the command's only output on
    /// success.
    /// </summary>
    private int GetLastMigration(DatabaseCommandParameters parameters)
    {
        try
        {
            parameters.Validate(_fileSystem);
            var connectionString = ExtractConnectionString(parameters);
            
            var migration = _databaseService.GetLastMigration(connectionString);
            Console.WriteLine(migration);
        }
        catch (ErrorCodeException error)
        {
            return error.WriteOutputAndReturn();
        }
        catch (Exception exception)
        {
            Console.WriteLine($"Uncaught exception: {exception.Message}.");
            return new ErrorCodeException(ErrorCodes.ERR_UNCAUGHT).WriteOutputAndReturn();
        }

        return 0;
    }

    /// <summary>
    /// Chooses the connection string in this order: the connection-string file, then the explicit
    /// option, then the value found in app settings. For example, giving both a file and an option
    /// uses the file and ignores the option. Whichever value wins passes through
    /// HandleEncryptOptionForConnectionString before it is returned.
    /// </summary>
    private string ExtractConnectionString(DatabaseCommandParameters parameters)
    {
        if (!string.IsNullOrEmpty(parameters.ConnectionStringFile))
        {
            // The try also covers HandleEncryptOptionForConnectionString, so an exception from
            // that call is also reported as an unreadable connection-string file.
            try
            {
                return ConnectionStringHelper.HandleEncryptOptionForConnectionString(_fileService.ReadFileContent(parameters.ConnectionStringFile));
            }
            catch (Exception)
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_CONN_STR_FILE_PATH_NOT_READABLE);
            }
        }

        var hasConnectionString = connectionString();

        return ConnectionStringHelper.HandleEncryptOptionForConnectionString(hasConnectionString);
        
        string connectionString()
        {
            if (!string.IsNullOrEmpty(parameters.ConnectionString))
            {
                return parameters.ConnectionString;
            }
            
            return _appSettingsService.GetConnectionString(parameters.AppSettingsPath);
        }
    }

    /// <summary>
    /// Uses the same order as the connection string: the bucket file, then the bucket option, then
    /// the bucket stored in app settings. An empty option counts as absent. File content is
    /// returned as read, without the encrypt-option handling that connection strings get.
    /// </summary>
    private string ExtractDestinationBucket(UpdateStorageLocationCommandParameters parameters)
    {
        if (!string.IsNullOrEmpty(parameters.BucketFile))
        {
            try
            {
                return _fileService.ReadFileContent(parameters.BucketFile);
            }
            catch (Exception)
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_BUCKET_FILE_PATH_NOT_READABLE);
            }
        }
        
        if (string.IsNullOrEmpty(parameters.Bucket))
        {
            return _appSettingsService.GetStorageBucketFromAppSettings(parameters.AppSettingsPath);
        }
        
        return parameters.Bucket;
    }
}
