/*
 * Hands the shared fast-guid-sequence migration the tmsnow schema and, for each listed table, the
 * name of its Id default constraint.
 */
namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations
{
    using System.Collections.Generic;

    using UiPath.TestManagementHub.Common.Database;

    using FluentMigrator;

    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    [Migration(202104071900, TransactionBehavior.Default)]
    public class Migration_202104071900_SwitchSNowTablesDefaultsToFastGuidSeq : FastGuidSeqMigrationBase
    {
        protected override string SchemaName => "tmsnow";

        /// <summary>
        /// Connections is not in this list. The dictionary is rebuilt on each read and keyed by
        /// table name.
        /// </summary>
        protected override Dictionary<string, string> Tables => new()
        {
            ["Requirements"] = "DF_Requirements_Id",
            ["TestCases"] = "DF_TestCases_Id",
            ["TestCaseLogs"] = "DF_TestCaseLogs_Id",
            ["TestExecutions"] = "DF_TestExecutions_Id",
        };
    }
}
