using System.Collections.Generic;

using UiPath.TestManagementHub.Common.Database;

using FluentMigrator;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202101280930)]
    public class Migration_202101280930_FastGuidForXRay : FastGuidMigrationBase
    {
        /// <summary>
        /// Each entry gives the default constraint name and whether no new default is created;
        /// TestExecutions has no constraint name listed, and only Connections gets no new default.
        /// </summary>
        protected override Dictionary<string, (string constraintName, bool doNotCreateDefaultConstraint)> Tables =>
            new()
            {
                ["Connections"] = ("DF_Connections_id", true),
                ["TestCases"] = ("DF_TestCases_Id", false),
                ["TestExecutions"] = (null, false)
            };

        protected override string SchemaName => "tmxray";
    }
}
