using FluentMigrator.Runner;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.Common.Database;

public class DatabaseInitializer : IDatabaseInitializer
{
    private readonly IOptions<DatabaseConfiguration> _databaseConfiguration;
    private readonly IMigrationRunner _migrationRunner;
    private readonly IDatabaseUtils _databaseUtils;

    public DatabaseInitializer(IOptions<DatabaseConfiguration> databaseConfiguration, IMigrationRunner migrationRunner, IDatabaseUtils databaseUtils)
    {
        _databaseConfiguration = databaseConfiguration;
        _migrationRunner = migrationRunner;
        _databaseUtils = databaseUtils;
    }

    /// <summary>
    /// Run at startup; the database must exist before MigrateUp, or the runner cannot connect.
    /// </summary>
    public void PerformAutomaticMigrations()
    {
        string parametersConnectionString =
            _databaseConfiguration.Value.ConnectionStrings.TestManagementHub;


        // ensure that the database is created, before issuing the migrations.
        // FluentMigrator doesn't automatically creates the database from the connection string.
        _databaseUtils.EnsureDatabase(parametersConnectionString);

        // perform database migration.
        _migrationRunner.MigrateUp();
    }
}
