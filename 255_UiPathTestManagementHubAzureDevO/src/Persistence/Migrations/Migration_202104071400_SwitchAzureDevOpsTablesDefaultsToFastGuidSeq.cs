/*
 * Passes FastGuidSeqMigrationBase the tmazdevops schema and the Id default constraint names of
 * Requirements and TestCases. Connections is not in this map, though the earlier fast-guid
 * migration listed it.
 */
using System.Collections.Generic;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202104071400)]
    public class Migration_202104071400_SwitchAzureDevOpsTablesDefaultsToFastGuidSeq : FastGuidSeqMigrationBase
    {
        protected override string SchemaName => "tmazdevops";

        protected override Dictionary<string, string> Tables => new Dictionary<string, string>
        {
            { "Requirements", "DF_Requirements_Id" },
            { "TestCases", "DF_TestCases_Id" }
        };
    }
}
