namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations
{
    using System.Collections.Generic;

    using UiPath.TestManagementHub.Common.Database;

    using FluentMigrator;

    /// <summary>
    /// Changes the id defaults for three tables; each entry gives the default constraint name and
    /// whether no new default constraint is created for it.
    /// </summary>
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    [Migration(202101271805, TransactionBehavior.Default)]
    public class Migration_202101271805_FastGuidForServiceNow : FastGuidMigrationBase
    {
        protected override string SchemaName => "tmsnow";

        /// <summary>
        /// Only Connections is flagged here, while Requirements and TestCases are not.
        /// </summary>
        protected override Dictionary<string, (string constraintName, bool doNotCreateDefaultConstraint)> Tables => new()
        {
            ["Connections"] = ("DF_Connections_Id", true),
            ["Requirements"] = ("DF_Requirements_Id", false),
            ["TestCases"] = ("DF_TestCases_Id", false),
        };
    }
}
