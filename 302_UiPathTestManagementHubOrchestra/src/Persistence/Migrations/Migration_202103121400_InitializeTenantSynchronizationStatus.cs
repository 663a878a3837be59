/*
 * Seeds TenantSynchronizationStatus with one row per tenant that has test set executions, taking a
 * marker id and a BatchExecutionKey from that tenant's executions; Down empties the table.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Migration(202103121400)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202103121400_InitializeTenantSynchronizationStatus : Migration
{
    public override void Up()
    {
        // The two UNION branches never cover the same tenant. The first covers tenants with no
        // incomplete execution: it uses the max id plus one as the marker and takes the batch key
        // from the max row. The second uses the lowest incomplete id as both the marker and the
        // join row. Example: ids 3 and 4 both complete give marker 5 with row 4's key; 3 complete
        // with 6 and 8 incomplete give marker 6 with row 6's key. Invalidated starts at 0.
        Execute.Sql(@"
                         INSERT INTO [tmorch].[TenantSynchronizationStatus] (TenantId, BatchExecutionKey, FirstSynchronizationIncompleteTestSetExecutionId, Invalidated)
                         SELECT 
                           tId,
                           BatchExecutionKey,
                           markerTestSetExecutionId,
                           0
                         FROM
                           (
                              SELECT
                                MAX([TestSetExecutionId]) + 1 markerTestSetExecutionId,
                                MAX([TestSetExecutionId]) joinTestSetExecutionId,
                                [TenantId] tId
                              FROM [tmorch].[TestSetExecutions] tse
                              WHERE [SynchronizationComplete] = 1
                              AND
                              NOT EXISTS
                                (
                                   SELECT
                                     1
                                   FROM tmorch.TestSetExecutions _tse
                                   WHERE _tse.TenantId = tse.TenantId
                                   AND _tse.SynchronizationComplete = 0
                                 )  
                              GROUP BY [TenantId]
                              UNION 
                              SELECT
                                MIN([TestSetExecutionId]) markerTestSetExecutionId,  
                                MIN([TestSetExecutionId]) joinTestSetExecutionId,
                                [TenantId] tId
                              FROM [tmorch].[TestSetExecutions]
                              WHERE [SynchronizationComplete] = 0
                              GROUP BY [TenantId]
                           ) min_Incomplete_Or_Max_Complete
                         INNER JOIN
                         [tmorch].[TestSetExecutions] te
                         ON min_Incomplete_Or_Max_Complete.joinTestSetExecutionId = te.TestSetExecutionId
                         AND min_Incomplete_Or_Max_Complete.tId = te.TenantId
                        ");
    }

    public override void Down()
    {
        // Deletes every row, including any written after the seeding.
        Execute.Sql(@"DELETE FROM [tmorch].[TenantSynchronizationStatus]");
    }
}
