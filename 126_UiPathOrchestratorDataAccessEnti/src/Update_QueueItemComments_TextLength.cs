/*
 * Caps the comment text column on queue item comments at 512 characters, and Down restores an
 * unbounded string. On SQL Server, Up fails if any stored text is longer than 512 characters.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Update_QueueItemComments_TextLength : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.QueueItemComments", "Text", c => c.String(maxLength: 512));
        }
        
        public override void Down()
        {
            AlterColumn("dbo.QueueItemComments", "Text", c => c.String());
        }
    }
}
