/*
 * Lists the tmjira tables for the fast-GUID sequence base, keyed by table name with the Id default
 * constraint as the value; Connections is absent, unlike in version 202101271630.
 */
using System.Collections.Generic;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202104071500)]
    public class Migration_202104071500_SwitchJiraTablesDefaultsToFastGuidSeq : FastGuidSeqMigrationBase
    {
        protected override string SchemaName => "tmjira";
        protected override Dictionary<string, string> Tables => new()
        {
            { "DefectRequirements", "DF_DefectRequirements_id" },
            { "Defects", "DF_Defects_id" },
            { "Requirements", "DF_Requirements_id" },
        };
    }
}
