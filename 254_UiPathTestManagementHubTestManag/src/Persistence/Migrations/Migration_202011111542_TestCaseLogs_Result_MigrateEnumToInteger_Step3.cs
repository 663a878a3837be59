/*
 * Drops the string Result column from tmcore.TestCaseLogs after Step2 has copied its values into
 * Result_New. Down recreates the column as an empty, nullable 255-character string, and Step2's
 * Down then refills it.
 */
using System;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202011111542)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011111542_TestCaseLogs_Result_MigrateEnumToInteger_Step3 : Migration
    {
        public override void Up()
        {
           this.Delete.Column("Result").FromTable("TestCaseLogs").InSchema("tmcore"); 
        }

        public override void Down()
        {
            this.Create.Column("Result").OnTable("TestCaseLogs").InSchema("tmcore").AsString(255).Nullable(); 
        }
    }
}
