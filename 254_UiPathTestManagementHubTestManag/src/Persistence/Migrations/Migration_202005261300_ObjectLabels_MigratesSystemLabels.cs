/*
 * Rebuilds the system labels on test cases from current data: it deletes the old manual and
 * automated label rows, then inserts flagged ones derived from steps and automation ids. Down does
 * nothing.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Migration(202005261300)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202005261300_ObjectLabels_MigratesSystemLabels : Migration
{
    private const string TstMngSchema = "dbo.tstmng";

    public override void Up()
    {
        // With no wildcards, LIKE acts as an equality test, so every label named manual or
        // automated is removed, including rows not flagged as system labels.
        Execute.Sql(@"DELETE FROM [dbo.label].[ObjectLabels]  WHERE name LIKE 'manual';");
        Execute.Sql(@"DELETE FROM [dbo.label].[ObjectLabels]  WHERE name LIKE 'automated';");

        Execute.Sql(@"UPDATE [dbo.label].[ObjectLabels] SET system_label=0 WHERE system_label is null;");

        // A test case with at least one step gets one manual label. DISTINCT collapses the join,
        // so a case with three steps still yields a single row.
        Execute.Sql(@"INSERT INTO [dbo.label].[ObjectLabels] (object_id, project_id, object_type, name, system_label, created, created_by, updated, updated_by)
                          SELECT DISTINCT tc.id, tc.project_id, 'TestCase', 'manual', 1, created, created_by, updated, updated_by
                          FROM [dbo.tstmng].[Testcases] tc, [dbo.tstmng].[Teststeps] ts
                          WHERE tc.id = ts.test_case_id; ");

        // A case that has both steps and an automation id ends up with both labels.
        Execute.Sql(@"INSERT INTO [dbo.label].[ObjectLabels] (object_id, project_id, object_type, name, system_label, created, created_by, updated, updated_by)
                          SELECT DISTINCT tc.id, tc.project_id, 'TestCase', 'automated', 1 , created, created_by, updated, updated_by
                          FROM [dbo.tstmng].[Testcases] tc WHERE tc.automation_id is not null;");
    }

    public override void Down()
    {
    }
}
