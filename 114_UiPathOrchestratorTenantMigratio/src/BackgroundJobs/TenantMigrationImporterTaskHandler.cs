/*
 * Imports a tenant's data into the target database during a tenant migration, as the target-side
 * step of the database move. ExecuteDataMoveAsync reads the local dbo table structure, leaving out
 * tables the migration excludes, then adds relations the schema does not declare: tables with
 * TenantId point at Tenants, and UserId-suffixed columns point at Users. It then opens the
 * intermediary storage, either a directory or a SAS URL, and runs the importer under a unit of
 * work created with foreign keys disabled. The base class supplies the unit of work provider, and
 * this handler returns an empty successful result to it.
 */
using UiPath.Scheduler.Core.BackgroundTasks;

using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.TenantMigrations.Abstractions;
using UiPath.Orchestrator.TenantMigrations.Helpers;

using Microsoft.Extensions.Configuration;
using Castle.Core.Logging;
using UiPath.Orchestrator.DataContracts;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.DataMigration.Importer;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.TenantMigrations.BackgroundJobs
{
    [BackgroundTaskHandler("TenantMigrationImporterTaskHandler")]
    internal class TenantMigrationImporterTaskHandler : TenantMigrationsDatabaseMoveTaskHandler<DatabaseImportHandlerArgs>
    {
        private readonly IImportResiliency _importResiliency;
        private readonly IConfiguration _configuration;
        private readonly ILogger _logger;

        public TenantMigrationImporterTaskHandler(
            ITenantMigrationValidator migrationValidator,
            IImportResiliency importResiliency,
            IGlobalWorkflowServiceClient serviceClient,
            UiPath.Platform.DatabaseOperations.Core.Transactions.IUnitOfWorkProvider unitOfWorkProvider,
            IConfiguration configuration,
            IUiBackgroundTaskService<Orchestrator.Core.Model.BackgroundTasks.UiBackgroundTask> backgroundTaskService,
            ILogger logger) : base(unitOfWorkProvider, serviceClient, migrationValidator, backgroundTaskService)
        {
            _importResiliency = importResiliency;
            _configuration = configuration;
            _logger = logger;
        }

        /// <summary>
        /// Marks this handler as running on the target side of the migration.
        /// </summary>
        protected override TenantMigrationRole Role => TenantMigrationRole.Target;

        protected override async Task<OperationResult<string>> ExecuteDataMoveAsync(DatabaseImportHandlerArgs args, CancellationToken ct)
        {
            // Only the dbo schema is read and migration-excluded tables are left out, so the
            // importer never sees them; the same connection string is reused for the importer
            // below.
            var explorerConfig = new DatabaseExplorerOptions
            {
                ConnectionString = _configuration.GetConnectionStringWithEncryptionOptionHandling("Default"),
                ExcludedTables = ExcludedDatabaseTables.GetTenantMigrationExcludedTables().ToHashSet(),
                TargetSchemas = new HashSet<string> { "dbo" }
            };

            var explorer = new UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer.DatabaseExplorer(explorerConfig, UnitOfWorkProvider, new DefaultSqlExecutorFactory());
            var tables = (await explorer
                .ExtractTableStructureAsync(ct))
                .ToList();
            // Must run before OrderedTables is built, since it adds associations missing from the
            // database schema and marks timestamp columns.
            AddNotDeclaredAssociations(tables);

            // A file-based connection is read as a local directory, and anything else is treated
            // as a SAS URL; both give the container name, storage type and connection string used
            // below.
            var storageConnection = args.IntermediaryStorageConnection.IsFile
                ? StorageConnectionInformation.FromDirectory(args.IntermediaryStorageConnection)
                : StorageConnectionInformation.FromSasUrl(args.IntermediaryStorageConnection);

            var dbImporter = new DatabaseImporter(
                new StorageDatabaseImporterConfiguration
                {
                    ContainerName = storageConnection.ContainerName,
                    DatabaseConnectionString = explorerConfig.ConnectionString,
                    StorageType = storageConnection.Type,
                    StorageConnectionString = storageConnection.ConnectionString
                },
                UnitOfWorkProvider,
                _importResiliency).UsingLogger(_logger);

            // The table list carries the associations added by AddNotDeclaredAssociations and is
            // wrapped together with the Tenants table name, which that method also strips of all
            // associations.
            var orderedTables = new OrderedTables(tables, new[] { "[dbo].[Tenants]" });

            // The unit of work stays open with foreign keys disabled for the whole import, so rows
            // can be written before the rows they reference; it is disposed when the method
            // returns.
            using var uow = UnitOfWorkProvider.Create(UiPath.Platform.DatabaseOperations.Core.Transactions.TransactionOption.DisabledForeignKeys);

            // TenantMappings is handed to the importer along with the migration id; the
            // cancellation token is not passed to this call.
            await dbImporter.ImportDataAsync(args.MigrationId, orderedTables, args.TenantMappings);

            return OperationResult<string>.Successful(string.Empty);
        }

        /// <summary>
        /// Mutates the explored tables in place. Single throws unless exactly one Tenants table and
        /// one Users table are present, so excluding either from exploration stops the import.
        /// </summary>
        private static void AddNotDeclaredAssociations(List<TableDescription> tables)
        {
            var tenantTable = tables.Single(x => x.FullTableName == "[dbo].[Tenants]");
            var userTable = tables.Single(x => x.FullTableName == "[dbo].[Users]");

            foreach (var table in tables)
            {
                if (table.FullTableName == tenantTable.FullTableName)
                {
                    // Tenants loses all of its associations, so it depends on no other table.
                    table.Associations.Clear();

                    continue;
                }

                foreach (var column in table.Columns.Where(c => c.Type.DbTypeName == "timestamp"))
                {
                    column.IsAutoGenerated = true;
                }

                // Adds TenantId to Tenants.Id only when the table has no association to Tenants
                // yet, which avoids duplicating a declared key.
                if ((table.Columns.Any(x => x.Name == "TenantId")) && (table.Associations.All(x => x.Reference.FullTableName != tenantTable.FullTableName)))
                {
                    table.Associations.Add(new AssociationDescription
                    {
                        FkColumn = "TenantId",
                        PkColumn = "Id",
                        Reference = tenantTable
                    });
                }

                // The check is made per table, not per column: if any association to Users already
                // exists, no UserId column gets one. For example, a table with CreatorUserId and
                // DeleterUserId and no Users reference receives two associations, one per column.
                if ((table.Columns.Any(x => x.Name.EndsWith("UserId"))) && (table.Associations.All(x => x.Reference.FullTableName != userTable.FullTableName)))
                {
                    foreach (var userIdColumn in table.Columns.Where(x => x.Name.EndsWith("UserId")))
                    {
                        table.Associations.Add(new AssociationDescription
                        {
                            FkColumn = userIdColumn.Name,
                            PkColumn = "Id",
                            Reference = userTable
                        });
                    }
                }
            }
        }
    }
}
