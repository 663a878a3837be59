/*
 * Supplies a schema name and a table-to-constraint map to FastGuidSeqMigrationBase, which performs
 * the actual Up and Down work on the id default constraints of these core tables.
 */
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags("Development", "Staging", "Production")]
[Migration(202104071200)]
public class Migration_202104071200_SwitchCoreTablesDefaultsToFastGuidSeq : FastGuidSeqMigrationBase
{
    protected override string SchemaName => MigrationConfig.SCHEMA;
    /// <summary>
    /// Each key is a table name and each value names that table's id default constraint. Casing
    /// differs between entries (_id versus _Id), so each value must match the database name
    /// exactly. A new dictionary is built on every read.
    /// </summary>
    protected override Dictionary<string, string> Tables => new()
    {
        { "ConnectorDefects", "DF_ConnectorDefects_id" },
        { "Connectors", "DF_Connectors_id" },
        { "CustomFieldDefinitions", "DF_CustomFieldDefinitions_Id" },
        { "CustomFieldValues", "DF_CustomFieldValues_Id" },
        { "Defects", "DF_Defects_id" },
        { "ObjectLabels", "DF_ObjectLabels_id" },
        { "Projects", "DF_Projects_id" },
        { "ProjectSettings", "DF_ProjectSettings_Id" },
        { "Requirements", "DF_Requirements_id" },
        { "Settings", "DF_Settings_Id" },
        { "TestCases", "DF_Testcases_id" },
        { "TestExecutions", "DF_TestExecutions_id" },
        { "TestSets", "DF_Testsets_id" },
        { "TestSteps", "DF_Teststeps_id" },
        { "RequirementTestCaseAssignments", "DF_RequirementTestCaseAssignments_Id" },
        { "TestSetTestCaseAssignments", "DF_TestSetTestCaseAssignments_Id" },
        { "TestCaseLogs", "DF_TestCaseLogs_Id" },
    };
}
