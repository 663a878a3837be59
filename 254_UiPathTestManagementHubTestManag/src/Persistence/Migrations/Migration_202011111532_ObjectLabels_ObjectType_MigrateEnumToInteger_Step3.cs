/*
 * Drops the string ObjectType column from tmcore.ObjectLabels after Step2 has copied its values
 * into ObjectType_New. Down recreates the column as an empty, nullable 255-character string, and
 * Step2's Down then refills it.
 */
using System;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202011111532)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011111532_ObjectLabels_ObjectType_MigrateEnumToInteger_Step3 : Migration
    {
        public override void Up()
        {
           this.Delete.Column("ObjectType").FromTable("ObjectLabels").InSchema("tmcore"); 
        }

        public override void Down()
        {
            this.Create.Column("ObjectType").OnTable("ObjectLabels").InSchema("tmcore").AsString(255).Nullable(); 
        }
    }
}
