/*
 * Raises the maximum length of dbo.Releases.Name from 100 to 201 characters and keeps the column
 * non-nullable, and Down shrinks it back.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Increase_ReleaseName_MaxLength : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.Releases", "Name", c => c.String(nullable: false, maxLength: 201));
        }
        
        public override void Down()
        {
            // Shrinking to 100 can fail if a stored name is longer than 100 characters.
            AlterColumn("dbo.Releases", "Name", c => c.String(nullable: false, maxLength: 100));
        }
    }
}
