using System.Collections.Generic;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202101271444)]
    public class Migration_202101271444_FastGuidForAzureDevOps : FastGuidMigrationBase
    {
        protected override string SchemaName => "tmazdevops";

        /// <summary>
        /// Each table maps to the name of its Id default constraint and a flag; only Connections
        /// sets the flag.
        /// </summary>
        protected override Dictionary<string, (string constraintName, bool doNotCreateDefaultConstraint)> Tables => new Dictionary<string, (string constraintName, bool doNotCreateDefaultConstraint)>
        {
            { "Connections", ("DF_Connections_Id", true) },
            { "Requirements", ("DF_Requirements_Id", false) },
            { "TestCases", ("DF_TestCases_Id", false) }
        };
    }
}
