/*
 * Deletes all rows that belong to one tenant from every database table with a TenantId column, as
 * one step of tenant decommissioning. Process marks the job Processing, and then DeleteAsync gets
 * all tables from the provider. The composer applies a skip list and a start list, and DeleteAsync
 * keeps the tenant-aware tables and walks them from the end backwards. DeleteInternalAsync empties
 * each table in batches of the configured size, running one SQL batch at a time and recording a
 * decommission log row for each. Any failure is logged and rethrown.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Commands;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TenantDecommission.DeleteProcessors;

public class DeleteTenantDataProcessor : TenantDecommissionProcessorBase<DeleteTenantDataProcessor>,
    ITenantDecommissionProcessor<DeleteTenantDataProcessor>
{
    /// <summary>
    /// Tables passed to the composer to leave out: tenant moves, migrations, tenants and the
    /// decommission bookkeeping itself. This includes TenantDecommissionLogs, where
    /// DeleteInternalAsync writes this tenant's batch logs during the run.
    /// </summary>
    private static readonly TableInfoDto[] _tablesToSkip = new List<TableInfoDto>
    {
        new TableInfoDto { Name = "TenantMoves", Schema = "tmcore" },
        new TableInfoDto { Name = "TenantMoveSteps", Schema = "tmcore" },
        new TableInfoDto { Name = "Tenants", Schema = "tmcore" },
        new TableInfoDto { Name = "TenantDecommissionAudit", Schema = "tmcore" },
        new TableInfoDto { Name = "TenantMigrations", Schema = "tenantmigrate" },
        new TableInfoDto { Name = "BackgroundTasks", Schema = "tenantdecom" },
        new TableInfoDto { Name = "TenantDecommissionJobs", Schema = "tenantdecom" },
        new TableInfoDto { Name = "TenantDecommissionLogs", Schema = "tenantdecom" }
    }.ToArray();

    /// <summary>
    /// Passed to the composer as the tables to start with. Because the loop walks the composed list
    /// backwards, where Projects lands in that list decides how early or late it is emptied.
    /// </summary>
    private readonly TableInfoDto[] _tablesToStartWith =
        new List<TableInfoDto> { new TableInfoDto { Name = "Projects", Schema = "tmcore" } }.ToArray();

    private readonly TestManagementDbContext _testManagementDbContext;
    private readonly IDatabaseTablesProvider _databaseTablesProvider;
    private readonly ITablesComposer _tablesComposer;

    public DeleteTenantDataProcessor(
        ITenantDecommissionUtilities<DeleteTenantDataProcessor> utilities,
        TestManagementDbContext testManagementDbContext,
        IDatabaseTablesProvider databaseTablesProvider,
        ITablesComposer tablesComposer) : base(utilities)
    {
        _testManagementDbContext = testManagementDbContext;
        _tablesComposer = tablesComposer;
        _databaseTablesProvider = databaseTablesProvider;
    }

    protected override string DecommissionStepName => "DeleteTenantDataProcessor";

    public async Task Process(
        TenantDecommissionJobDto jobDto,
        TenantDecommissionBackgroundTaskContext migrationTaskContext)
    {
        Logger.LogInformation(
            "{TenantDecommissionStepName} started, TenantDecommissionJob: {Job}.",
            DecommissionStepName,
            JsonConvert.SerializeObject(jobDto));

        // The job is marked Processing before any row is deleted; this method sets no other status
        // afterwards.
        await TenantDecommissionJobService.UpdateJobAsync(new UpdateTenantDecommissionJob
        {
            Id = jobDto.Id,
            Status = TenantDecommissionJobStatus.Processing
        });

        try
        {
            await DeleteAsync(jobDto);
        }
        catch (Exception ex)
        {
            Logger.LogError(
                "Error in {TenantDecommissionStepName}, Error: {Error}",
                DecommissionStepName,
                ex.GetDetails());

            // A bare throw keeps the original stack trace and hands the failure to the caller.
            throw;
        }

        Logger.LogInformation(
            "{TenantDecommissionStepName} finished, TenantDecommissionJob: {Job}.",
            DecommissionStepName,
            JsonConvert.SerializeObject(jobDto));
    }

    private async Task DeleteAsync(TenantDecommissionJobDto jobDto)
    {
        var tableCount = 0;
        var allTables = _databaseTablesProvider.Get();
        var tables = _tablesComposer.Compose(allTables, _tablesToSkip, _tablesToStartWith);
        var tenantAwareTables = GetTablesWithTenantIdColumn(tables);

        var batchSize = TenantDecommissionUtilities.TenantDecommissionConfiguration.DeleteBatchSize;

        // tenantAwareTables is a lazy sequence, so Enumerable.Reverse buffers the filtered tables
        // and yields them last first.
        foreach (var table in tenantAwareTables.Reverse())
        {
            tableCount++;

            Logger.LogInformation(
                "Deleting records from table: '[{schema}].[{tableName}]'...",
                table.Schema, table.Name);

            var deletedRecords = 0;

            while (true)
            {
                var rowsDeleted = await DeleteInternalAsync(
                    jobDto,
                    batchSize,
                    table.Schema,
                    table.Name,
                    DecommissionStepName);

                deletedRecords += rowsDeleted;

                Logger.LogInformation(
                    "Deleted {deletedRecords} records from table: '[{schema}].[{tableName}]'...",
                    rowsDeleted, table.Schema, table.Name);

                // A short batch means the table had no more matching rows. With a batch size of
                // 1000 and 2500 tenant rows, batches of 1000, 1000 and 500 run, and 500 < 1000
                // ends the loop. With exactly 2000 rows, a third batch returns 0, so one empty
                // batch is still run and logged. A batch size of 0 makes TOP 0 delete nothing and
                // stops at once.
                if (rowsDeleted == 0 || rowsDeleted < batchSize)
                {
                    break;
                }
            }
        }

        // tableCount counts every tenant-aware table visited, including those where nothing
        // matched.
        Logger.LogInformation("Deleted records from {tableCount} table", tableCount);
    }

    private static IEnumerable<TableInfoDto> GetTablesWithTenantIdColumn(IEnumerable<TableInfoDto> tables)
    {
        // Exact, case-sensitive match on the column name; tables without a TenantId column are
        // never touched.
        return tables.Where(table => table.Columns.Exists(col => col.Name == "TenantId"));
    }

    private async Task<int> DeleteInternalAsync(
        TenantDecommissionJobDto jobDto,
        int count,
        string schema,
        string table,
        string decommissionStepName)
    {
        var executionStarted = DateTime.UtcNow;

        // Each batch is its own transaction, so locks last only one batch, and DEADLOCK_PRIORITY
        // LOW makes this session the preferred victim in a deadlock. TOP inside the CTE caps the
        // DELETE at count rows, picked without any ORDER BY. @@ROWCOUNT is saved before COMMIT
        // because COMMIT TRANSACTION resets it to 0.
        var queryToExecute = @$"BEGIN TRANSACTION;
                   SET DEADLOCK_PRIORITY LOW;
                   WITH CTE AS (SELECT TOP {count} * FROM [{schema}].[{table}] WHERE TenantId IS NOT NULL AND TenantId = '{jobDto.TenantId}') DELETE FROM CTE;
                   DECLARE @RowsDeleted INT = @@ROWCOUNT;
                   COMMIT TRANSACTION;
                   SELECT @RowsDeleted;";

        // Runs as raw SQL through the helper on the DbContext's connection string, outside EF
        // change tracking; the scalar result is the saved row count.
        var rowsDeleted = await TenantDecommissionUtilities
                                .SqlHelper
                                .ExecuteScalarAsync(_testManagementDbContext.Database.GetConnectionString()!,
                                    queryToExecute);

        var executionFinished = DateTime.UtcNow;

        // One log row per batch, including a final batch that deleted nothing; the times cover
        // only the SQL call, not this log write.
        var createLogCommand = new CreateTenantDecommissionLog
        {
            ExecutionFinished = executionFinished,
            ExecutionStarted = executionStarted,
            ObjectName = $"[{schema}].[{table}]",
            ProcessorName = decommissionStepName,
            RowCount = rowsDeleted,
            TenantDecommissionJobId = jobDto.Id,
            TenantId = jobDto.TenantId,
        };
        await TenantDecommissionUtilities.TenantDecommissionLogService.CreateLogAsync(createLogCommand);

        return rowsDeleted;
    }
}
