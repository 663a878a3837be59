/*
 * First of four steps that swap the text ObjectType column for an integer one: adds
 * ObjectType_New, which step 2 fills, step 3 frees the old name and step 4 renames into.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111030)]
    public class Migration_202011111030_Attachments_ObjectType_MigrateEnumToInteger_Step1 : Migration
    {
        public override void Up()
        {
            // Nullable because existing rows have no value until step 2 runs.
            Create
                .Column("ObjectType_New")
                .OnTable("Attachments")
                .InSchema("tmatt")
                .AsInt32()
                .Nullable();
        }

        public override void Down()
        {
            Delete
                .Column("ObjectType_New")
                .FromTable("Attachments")
                .InSchema("tmatt");
        }
    }
}
