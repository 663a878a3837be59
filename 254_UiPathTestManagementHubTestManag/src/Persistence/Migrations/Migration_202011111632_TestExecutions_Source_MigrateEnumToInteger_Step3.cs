/*
 * Drops the string Source column from tmcore.TestExecutions after Step2 has copied its values into
 * Source_New. Down recreates the column as an empty, nullable 255-character string, and Step2's
 * Down then refills it.
 */
using System;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202011111632)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011111632_TestExecutions_Source_MigrateEnumToInteger_Step3 : Migration
    {
        public override void Up()
        {
           this.Delete.Column("Source").FromTable("TestExecutions").InSchema("tmcore"); 
        }

        public override void Down()
        {
            this.Create.Column("Source").OnTable("TestExecutions").InSchema("tmcore").AsString(255).Nullable(); 
        }
    }
}
