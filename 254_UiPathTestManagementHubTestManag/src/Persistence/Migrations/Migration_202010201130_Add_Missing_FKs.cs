/*
 * Adds ProjectId foreign keys from nine tmcore tables to Projects and removes rows that would
 * break them or be left behind. Up calls CreateProjectFk once per table, and that method forwards
 * each call to the shared CreateFk helper with a fixed column pair and an index request. Before
 * the Defects key is created, rows with the all-zero project id are deleted. After the last key, a
 * SQL batch drops defects that have no ConnectorDefects link. Down deletes the nine keys by the
 * same names.
 */
using System;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order, so this one runs before the
    /// later enum and tenant id migrations.
    /// </summary>
    [Migration(202010201130)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202010201130_Add_Missing_FKs : Migration
    {
        /// <summary>
        /// Up and Down share these nine constraint names, so Down removes exactly the keys Up
        /// created; renaming one here changes both sides.
        /// </summary>
        private readonly string FK_ProjectSettings_Project = "FK_ProjectSettings_Projects_ProjectId";
        private readonly string FK_TestCases_Project = "FK_TestCases_Projects_ProjectId";
        private readonly string FK_Requirements_Project = "FK_Requirements_Projects_ProjectId";
        private readonly string FK_CustomFieldDefinitions_Project = "FK_CustomFieldDefinitions_Projects_ProjectId";
        private readonly string FK_Connectors_Project = "FK_Connectors_Projects_ProjectId";
        private readonly string FK_Defects_Project = "FK_Defects_Projects_ProjectId";
        private readonly string FK_ObjectLabels_Project = "FK_ObjectLabels_Projects_ProjectId";
        private readonly string FK_TestExecutions_Project = "FK_TestExecutions_Projects_ProjectId";
        private readonly string FK_TestSets_Project = "FK_TestSets_Projects_ProjectId";
        /// <summary>
        /// Every Defects row must point to an existing project before its key is created, or
        /// creating the key fails. The closing SQL batch first sets TestCaseLogs.DefectId to NULL
        /// for each defect it is about to delete, then deletes those defects, so no log is left
        /// pointing at a removed row. If ConnectorDefects contains a NULL DefectId, SQL's NOT IN
        /// matches nothing and the batch changes no rows.
        /// </summary>
        public override void Up()
        {
            // ProjectSettings is the only table given cascadeDelete: true, so deleting a project
            // removes its settings; the other eight keep the default of false.
            this.CreateProjectFk(
                fkName: FK_ProjectSettings_Project, 
                fromTable: "ProjectSettings", 
                cascadeDelete: true
            );

            this.CreateProjectFk(
                fkName: FK_TestCases_Project, 
                fromTable: "TestCases"
            );

            this.CreateProjectFk(
                fkName: FK_Requirements_Project, 
                fromTable: "Requirements"
            );

            this.CreateProjectFk(
                fkName: FK_CustomFieldDefinitions_Project, 
                fromTable: "CustomFieldDefinitions"
            );

            this.CreateProjectFk(
                fkName: FK_Connectors_Project, 
                fromTable: "Connectors"
            );

            // Defects without test case logs got the all-zero project id from the earlier backfill;
            // no project has it, so they are deleted before the key is created.
            Delete.FromTable("Defects").InSchema("tmcore").Row(new { ProjectId = Guid.Empty });

            this.CreateProjectFk(
                fkName: FK_Defects_Project, 
                fromTable: "Defects"
            );

            this.CreateProjectFk(
                fkName: FK_ObjectLabels_Project, 
                fromTable: "ObjectLabels"
            );

            this.CreateProjectFk(
                fkName: FK_TestExecutions_Project, 
                fromTable: "TestExecutions"
            );

            this.CreateProjectFk(
                fkName: FK_TestSets_Project, 
                fromTable: "TestSets"
            );

            // Clean up data from TestDefect_ConnectorDefect M-N migration for existing tenants
            this.Execute.Sql
            (
                @"
                BEGIN
                    UPDATE [tmcore].[TestCaseLogs] SET DefectId = NULL
                    WHERE DefectId IN (
	                    SELECT Id FROM [tmcore].[Defects] 
	                    WHERE Id NOT IN (
		                    SELECT DefectId FROM [tmcore].[ConnectorDefects]
	                    )
                    )

                    DELETE FROM [tmcore].[Defects]
                    WHERE Id NOT IN
                    (
                        SELECT DefectId FROM [tmcore].[ConnectorDefects]
                    )
                END"
            );
        }

        /// <summary>
        /// Only the keys are dropped; Defects rows deleted by Up are not restored.
        /// </summary>
        public override void Down()
        {
            this.Delete.ForeignKey(FK_ProjectSettings_Project).OnTable("ProjectSettings").InSchema("tmcore");
            this.Delete.ForeignKey(FK_TestCases_Project).OnTable("TestCases").InSchema("tmcore");
            this.Delete.ForeignKey(FK_Requirements_Project).OnTable("Requirements").InSchema("tmcore");
            this.Delete.ForeignKey(FK_CustomFieldDefinitions_Project).OnTable("CustomFieldDefinitions").InSchema("tmcore");
            this.Delete.ForeignKey(FK_Connectors_Project).OnTable("Connectors").InSchema("tmcore");
            this.Delete.ForeignKey(FK_Defects_Project).OnTable("Defects").InSchema("tmcore");
            this.Delete.ForeignKey(FK_ObjectLabels_Project).OnTable("ObjectLabels").InSchema("tmcore");
            this.Delete.ForeignKey(FK_TestExecutions_Project).OnTable("TestExecutions").InSchema("tmcore");
            this.Delete.ForeignKey(FK_TestSets_Project).OnTable("TestSets").InSchema("tmcore");
        }

        /// <summary>
        /// Fixes the column pair for every key, fromTable.ProjectId to tmcore.Projects.Id with
        /// createIndex true, so callers vary only the name, the source table and the cascade flag.
        /// </summary>
        private void CreateProjectFk(string fkName, string fromTable, bool cascadeDelete = false)
        {
            this.CreateFk(
                schema: "tmcore",
                fkName: fkName,
                fromTable: fromTable,
                fromColumn: "ProjectId", 
                toTable: "Projects", 
                toColumn: "Id",
                cascadeDelete: cascadeDelete,
                createIndex: true
            );
        }
    }
}
