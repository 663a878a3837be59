/*
 * Feeds the shared composite-key removal migration two tmsnow tables, each paired with the column
 * set it lists.
 */
namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations
{
    using System.Collections.Generic;

    using UiPath.TestManagementHub.Common.Database;

    using FluentMigrator;

    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    [Migration(202102051600, TransactionBehavior.Default)]
    public class Migration_202102051600_CompositePKRemovalServiceNow : CompositePKRemovalMigrationBase
    {
        protected override string SchemaName => "tmsnow";

        /// <summary>
        /// The list is built fresh on each read. The TestCaseLogs entry holds the same four columns
        /// as PK_TestCaseLogs, in a different order; TestExecutions lists two columns.
        /// </summary>
        protected override List<TableUpdateInfo> Tables
        {
            get
            {
                return new()
                {
                   new("TestCaseLogs", new[] { "TmTestExecutionId", "ConnectionId", "TmTestCaseId", "VariationId" }),
                   new TableUpdateInfo("TestExecutions", new[] { "TmTestExecutionId", "ConnectionId"}),
                };
            }
        }
    }
}
