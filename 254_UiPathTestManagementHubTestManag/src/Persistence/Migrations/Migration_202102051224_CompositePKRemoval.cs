/*
 * Declares the tmcore tables for the inherited composite-key removal: each entry gives a table,
 * the columns for its index, and, for two of them, a view to refresh.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202102051224)]
public class Migration_202102051224_CompositePKRemoval : CompositePKRemovalMigrationBase
{
    protected override string SchemaName => "tmcore";

    /// <summary>
    /// A new list is built on each read; TestSetTestCaseAssignments is the only entry without
    /// refreshView.
    /// </summary>
    protected override List<TableUpdateInfo> Tables => new List<TableUpdateInfo>
    {
        new(tableName: "RequirementTestCaseAssignments"
            , ixColumns: new string[] { "RequirementId", "TestCaseId" }
            , refreshView: "RequirementsTestCasesView"
        ),
        new(tableName: "TestSetTestCaseAssignments"
            , ixColumns: new string[] { "TestSetId", "TestCaseId" }
        ),
        new(tableName: "TestCaseLogs"
            , ixColumns: new string[] { "TestExecutionId", "TestCaseId", "VariationId" }
            , refreshView: "TestCaseLogsView"
        )
    };
}
