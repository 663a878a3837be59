/*
 * Adds a nullable integer ObjectType_New column next to the string ObjectType column on
 * tmcore.ObjectLabels, as the first of four steps. The column is nullable because existing rows
 * get no value until Step2 fills it.
 */
using System;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{

    [Migration(202011111530)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011111530_ObjectLabels_ObjectType_MigrateEnumToInteger_Step1 : Migration
    {
        public override void Up()
        {
            this.Create.Column("ObjectType_New").OnTable("ObjectLabels").InSchema("tmcore").AsInt32().Nullable();
        }

        public override void Down()
        {
            this.Delete.Column("ObjectType_New").FromTable("ObjectLabels").InSchema("tmcore");
        }
    }
}
