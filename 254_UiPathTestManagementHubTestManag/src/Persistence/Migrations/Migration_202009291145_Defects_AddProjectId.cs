/*
 * Gives tmcore.Defects a required ProjectId in three steps: add the column as nullable, fill
 * existing rows, then make it NOT NULL. The order matters, because altering to NOT NULL while any
 * row is still null would fail.
 */
using FluentMigrator;
using System;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    //To update defects with ProjectId
    [Tags("V1")]
    [Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
    [Migration(202009291145)]
    public class Migration_202009291145_Defects_AddProjectId : Migration
    {
        public override void Up()
        {
            // The column starts out nullable so that rows already in the table can be added before
            // they have a value.
            Create.Column("ProjectId")
                .OnTable("Defects").InSchema("tmcore").AsGuid().Nullable();

            // This step must run before the alter below so that no row is left null.
            AddProjectIdToExistingDefects();
           
            Alter.Column("ProjectId")
               .OnTable("Defects").InSchema("tmcore").AsGuid().NotNullable();
        }

        private void AddProjectIdToExistingDefects()
        {
            // The inner joins reach only defects that have a log whose TestExecutionId matches an
            // execution. Those defects take that execution's ProjectId.
            Execute.Sql(@"
                UPDATE defects
                SET ProjectId = executions.ProjectId
                FROM tmcore.Defects defects
                    INNER JOIN tmcore.TestCaseLogs logs ON defects.Id = logs.DefectId
                    INNER JOIN tmcore.TestExecutions executions ON executions.Id = logs.TestExecutionId
            ");

            //Defects without any test case logs or test execution will still have ProjectId null
            Update
                .Table("Defects")
                .InSchema("tmcore")
                .Set(new { ProjectId = Guid.Empty })
                .Where(new { ProjectId = default(Guid?) });
        }

        /// <summary>
        /// Dropping the column also discards the ProjectId values that Up filled in.
        /// </summary>
        public override void Down()
        {
            Delete.Column("ProjectId").FromTable("Defects").InSchema("tmcore");
        }
    }
}
