/*
 * Creates the tmcore.CustomFieldValues table, where each row holds one named value attached to an
 * object identified by the ObjectId and ObjectType pair, along with created and updated stamps.
 * Because this is an AutoReversingMigration, FluentMigrator drops the table on rollback.
 */
using FluentMigrator;
using System;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
    [Migration(202007221345)]
    public class Migration_202007221345_AddedCustomFieldValue : AutoReversingMigration
    {
        public override void Up()
        {
            // Value is the only column marked Nullable. Name is capped at 50 characters and Value
            // at 255.
            Create.Table("CustomFieldValues").InSchema("tmcore")
                .WithColumn("Id").AsGuid().PrimaryKey()
                .WithColumn("Name").AsString(50)
                .WithColumn("Value").AsString(255).Nullable()
                .WithColumn("ObjectId").AsGuid()
                .WithColumn("ObjectType").AsInt32()
                .WithColumn("Created").AsDateTime()
                .WithColumn("CreatedBy").AsGuid()
                .WithColumn("Updated").AsDateTime()
                .WithColumn("UpdatedBy").AsGuid();

        }
    }
}
