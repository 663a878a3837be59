/*
 * Adds a nullable integer Status_New column next to the string Status column on
 * tmcore.TestExecutions, as the first of four steps. The column is nullable because existing rows
 * get no value until Step2 fills it.
 */
using System;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202011111640)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011111640_TestExecutions_Status_MigrateEnumToInteger_Step1 : Migration
    {
        public override void Up()
        {
            this.Create.Column("Status_New").OnTable("TestExecutions").InSchema("tmcore").AsInt32().Nullable();
        }

        public override void Down()
        {
            this.Delete.Column("Status_New").FromTable("TestExecutions").InSchema("tmcore");
        }
    }
}
