/*
 * Creates the tmcore.CustomFieldDefinitions table. As an AutoReversingMigration it needs no Down,
 * because the runner derives the table drop from Up.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202007151640)]
    public class Migration_202007151640_AddedCustomFieldDefinitions : AutoReversingMigration
    {
        public override void Up()
        {
            // Columns without Nullable() are created NOT NULL, so Name, the audit fields,
            // ProjectId and ObjectType are required. AsString(int.MaxValue) asks SQL Server for an
            // nvarchar(max) column for ValueHints.
            this.Create.Table("CustomFieldDefinitions")
                .InSchema("tmcore")
                .WithColumn("Id").AsGuid().PrimaryKey()
                .WithColumn("Name").AsString(50)
                .WithColumn("Description").AsString().Nullable()
                .WithColumn("Created").AsDateTime()                 
                .WithColumn("Updated").AsDateTime()                  
                .WithColumn("CreatedBy").AsGuid()        
                .WithColumn("UpdatedBy").AsGuid()        
                .WithColumn("ProjectId").AsGuid()
                .WithColumn("DefaultValue").AsString(255).Nullable()
                .WithColumn("ValueHints").AsString(int.MaxValue).Nullable()
                .WithColumn("ObjectType").AsInt32();
        }
    }
}
