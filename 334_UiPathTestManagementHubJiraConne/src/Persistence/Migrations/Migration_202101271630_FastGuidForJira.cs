/*
 * Hands the shared fast-GUID base the tmjira schema and, for each table, the name of its Id
 * default constraint and a flag that is true only for Connections.
 */
using System.Collections.Generic;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202101271630)]
    public class Migration_202101271630_FastGuidForJira : FastGuidMigrationBase
    {
        protected override string SchemaName => "tmjira";
        /// <summary>
        /// The expression-bodied getter builds a new dictionary on every read, so no caller shares
        /// one instance.
        /// </summary>
        protected override Dictionary<string, (string, bool)> Tables => new() 
        { 
            { "Connections", ("DF_Connections_id", true) },
            { "DefectRequirements", ("DF_DefectRequirements_id", false) },
            { "Defects", ("DF_Defects_id", false) },
            { "Requirements", ("DF_Requirements_id", false) },
        };
    }
}
