/*
 * Runs the source side of a tenant migration by exporting one tenant's rows from the default
 * database to intermediary storage. It first reads the structure of the dbo tables, leaving out
 * the configured excluded tables. It then wraps each table in a filter that keeps only that
 * tenant's rows and passes the filters to DatabaseExporter with the injected writer factory. The
 * export is written to a directory when the connection URI is a file path, and to an Azure
 * container otherwise. A table that matches no filter rule is left out of the export.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Model.BackgroundTasks;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.TenantMigrations.Abstractions;
using UiPath.Orchestrator.TenantMigrations.Helpers;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Extensions;
using UiPath.Platform.DatabaseOperations.DataMigration.Abstractions;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter;
using UiPath.Platform.DatabaseOperations.DataMigration.QueryGenerator;
using UiPath.Scheduler.Core.BackgroundTasks;
using SimpleColumnFilters = UiPath.DatabaseOperations.DataMigration.QueryGenerator.SimpleColumnFilters;

namespace UiPath.Orchestrator.TenantMigrations.BackgroundJobs;

[BackgroundTaskHandler("TenantMigrationExporterTaskHandler")]
internal class TenantMigrationExporterTaskHandler : TenantMigrationsDatabaseMoveTaskHandler<DataMoveBaseTaskHandlerArgs>
{
    private readonly IConfiguration _configuration;
    private readonly IStorageWriterFactory _writerFactory;

    public TenantMigrationExporterTaskHandler(IGlobalWorkflowServiceClient serviceClient,
        ITenantMigrationValidator migrationValidator,
        IUnitOfWorkProvider unitOfWorkProvider,
        IConfiguration configuration,
        IStorageWriterFactory writerFactory,
        IUiBackgroundTaskService<UiBackgroundTask> backgroundTaskService)
        : base(unitOfWorkProvider, serviceClient, migrationValidator, backgroundTaskService)
    {
        _configuration = configuration;
        _writerFactory = writerFactory;
    }

    protected override TenantMigrationRole Role => TenantMigrationRole.Source;
    protected override async Task<OperationResult<string>> ExecuteDataMoveAsync(DataMoveBaseTaskHandlerArgs args, CancellationToken ct)
    {
        // The same connection string is later given to the exporter, so table discovery and export
        // read the same database.
        var explorerConfig = new DatabaseExplorerOptions
        {
            ConnectionString = _configuration.GetConnectionStringWithEncryptionOptionHandling("Default"),
            ExcludedTables = ExcludedDatabaseTables.GetTenantMigrationExcludedTables().ToHashSet(),
            TargetSchemas = new HashSet<string> { "dbo" }
        };

        var databaseExplorer = new DatabaseExplorer(explorerConfig, UnitOfWorkProvider, new DefaultSqlExecutorFactory());
        var tables = await databaseExplorer.ExtractTableStructureAsync(ct);

        // GenerateFilteredTables is a lazy iterator, so the filters are built only as the exporter
        // enumerates them.
        var filteredTables = GenerateFilteredTables(tables.ToList(), args.TenantId);

        // A file URI is treated as a local directory; any other URI is parsed as an Azure
        // container SAS URL.
        var storageConnectionInformation = args.IntermediaryStorageConnection.IsFile
            ? StorageConnectionInformation.FromDirectory(args.IntermediaryStorageConnection)
            : StorageConnectionInformation.FromSasUrl(args.IntermediaryStorageConnection);

        // The exporter reads rows in batches of 1000.
        var databaseExporterOptions = new DatabaseExporterOptions
        {
            BatchSize = 1000,
            ContainerName = storageConnectionInformation.ContainerName,
            DatabaseConnectionString = explorerConfig.ConnectionString,
            StorageType = storageConnectionInformation.Type,
            StorageConnectionString = storageConnectionInformation.ConnectionString
        };
        // Exported data is grouped under the migration id.
        await new DatabaseExporter(databaseExporterOptions, UnitOfWorkProvider)
            .UsingWriterFactory(_writerFactory)
            .ExportDataAsync(args.MigrationId, filteredTables, ct);


        // The export has no result value to report, so an empty string signals success.
        return OperationResult<string>.Successful(string.Empty);
    }

    private static IEnumerable<IFilteredTable> GenerateFilteredTables(List<TableDescription> tables, int tenantId)
    {
        foreach (var table in tables)
        {
            // AuditLogs has no tenant column of its own, so it gets the join-based
            // AuditLogsFilter. The match uses the exact bracketed full name.
            if (table.FullTableName == "[dbo].[AuditLogs]")
            {
                yield return new AuditLogsFilter(table, tenantId);
                continue;
            }

            // Tables with their own TenantId column are filtered directly on it.
            var filteredTable = ApplyColumnFilter(table, "TenantId", tenantId);
            if (filteredTable is not null)
            {
                yield return filteredTable;
                continue;
            }

            // Otherwise the first associated table that has a TenantId column supplies the filter.
            // The break stops after one match, and if none matches the table is not yielded at
            // all.
            foreach (var relationship in table.AssociationsToOthers())
            {
                filteredTable = ApplyColumnAssociationFilter(relationship.Reference, "TenantId", table, tenantId);
                if (filteredTable is not null)
                {
                    yield return filteredTable;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the table has no column with the exact given name, so the caller can try
    /// the next rule. Otherwise it returns a filter that keeps rows where that column equals the
    /// value.
    /// </summary>
    private static TableFilterBuilder? ApplyColumnFilter(
        UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer.TableDescription tableDescription,
        string columnName,
        object value)
    {
        var column = tableDescription.Columns.FirstOrDefault(x => x.Name == columnName);
        if (column is null)
        {
            return null;
        }

        var builder = new TableFilterBuilder(tableDescription);
        builder.AddFilter(column.Name, SimpleColumnFilters.EqualTo, value);

        return builder;
    }

    /// <summary>
    /// Filters the exported table by a column of a table it is associated with. The first argument
    /// is the referenced table that must own the column, and the third is the table being exported.
    /// </summary>
    private static TableFilterBuilder? ApplyColumnAssociationFilter(
        UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer.TableDescription tableDescription,
        string columnName,
        UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer.TableDescription parent,
        object value)
    {
        var column = tableDescription.Columns.FirstOrDefault(x => x.Name == columnName);
        if (column is null)
        {
            return null;
        }

        // The builder targets the exported table, while the condition is placed on the column of
        // the referenced table, looked up by that table's name.
        var builder = new TableFilterBuilder(parent);
        builder.AddAssociationFilter(tableDescription.Name, column.Name, SimpleColumnFilters.EqualTo, value);

        return builder;
    }
}
