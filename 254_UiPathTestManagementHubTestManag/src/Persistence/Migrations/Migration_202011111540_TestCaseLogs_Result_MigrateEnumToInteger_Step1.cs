/*
 * Adds a nullable integer Result_New column next to the string Result column on
 * tmcore.TestCaseLogs, as the first of four steps. The column is nullable because existing rows
 * get no value until Step2 fills it.
 */
using System;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202011111540)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011111540_TestCaseLogs_Result_MigrateEnumToInteger_Step1 : Migration
    {
        public override void Up()
        {
            this.Create.Column("Result_New").OnTable("TestCaseLogs").InSchema("tmcore").AsInt32().Nullable();
        }

        public override void Down()
        {
            this.Delete.Column("Result_New").FromTable("TestCaseLogs").InSchema("tmcore");
        }
    }
}
