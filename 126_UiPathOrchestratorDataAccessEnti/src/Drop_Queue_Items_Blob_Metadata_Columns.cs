/*
 * Drops three blob-file columns from dbo.QueueItems; Down adds them back in reverse order.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;

    public partial class Drop_Queue_Items_Blob_Metadata_Columns : DbMigration
    {
        public override void Up()
        {
            DropColumn("dbo.QueueItems", "ItemBlobFile");
            DropColumn("dbo.QueueItems", "SpecificContentBlobFile");
            DropColumn("dbo.QueueItems", "OutputBlobFile");
        }

        public override void Down()
        {
            // Each column comes back as nullable nvarchar(255), so rollback restores the schema
            // but not the values Up discarded.
            AddColumn("dbo.QueueItems", "OutputBlobFile", c => c.String(maxLength: 255));
            AddColumn("dbo.QueueItems", "SpecificContentBlobFile", c => c.String(maxLength: 255));
            AddColumn("dbo.QueueItems", "ItemBlobFile", c => c.String(maxLength: 255));
        }
    }
}
