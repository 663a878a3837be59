/*
 * Passes CompositePKRemovalMigrationBase one tmxray table, TestCaseLogs, with the columns
 * TestExecutionId, TestCaseId and VariationId. These are the same three columns as the unique
 * index that migration 202302251055 later replaces with one that includes RunId.
 */
using UiPath.TestManagementHub.Common.Database;

using FluentMigrator;

 using System.Collections.Generic;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202102051745)]
    public class Migration_202102051745_CompositePKRemovalXRay : CompositePKRemovalMigrationBase
    {
        protected override string SchemaName => "tmxray";

        protected override List<TableUpdateInfo> Tables =>
            new()
            {
                new TableUpdateInfo("TestCaseLogs", new string[] { "TestExecutionId", "TestCaseId", "VariationId" }),
            };
    }
}
