/*
 * Gives FastGuidSeqMigrationBase three tmxray tables, TestCases, TestExecutions and TestCaseLogs,
 * each mapped to a default constraint name. Connections is not listed. TestExecutions now carries
 * a named constraint, where the earlier fast-guid migration passed null.
 */
using System.Collections.Generic;

using FluentMigrator;

using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202104072100)]
    public class Migration_202104072100_SwitchXRayTablesDefaultsToFastGuidSeq : FastGuidSeqMigrationBase
    {
        protected override string SchemaName => "tmxray";

        protected override Dictionary<string, string> Tables =>
            new()
            {
                ["TestCases"] = "DF_TestCases_Id",
                ["TestExecutions"] = "DF_TestExecutions_Id",
                ["TestCaseLogs"] = "DF_TestCaseLogs_Id"
            };
    }
}
