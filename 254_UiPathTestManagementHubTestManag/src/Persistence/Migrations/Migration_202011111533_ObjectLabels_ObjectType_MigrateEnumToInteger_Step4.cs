/*
 * Renames ObjectType_New to ObjectType so the integer column takes over the old name. This works
 * only after Step3 has dropped the string column, because two columns in one table cannot share a
 * name.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202011111533)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011111533_ObjectLabels_ObjectType_MigrateEnumToInteger_Step4 : Migration
    {
        public override void Up()
        {
            this.Rename.Column("ObjectType_New").OnTable("ObjectLabels").InSchema("tmcore").To("ObjectType");
        }

        public override void Down()
        {
            this.Rename.Column("ObjectType").OnTable("ObjectLabels").InSchema("tmcore").To("ObjectType_New");
        }
    }
}
