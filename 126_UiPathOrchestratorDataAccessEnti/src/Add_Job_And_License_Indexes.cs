/*
 * Gives two string columns bounded lengths and then indexes them; Down undoes each step in reverse
 * order.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Add_Job_And_License_Indexes : DbMigration
    {
        public override void Up()
        {
            // The column needs a max length before it can be an index key, because SQL Server caps
            // key size; 450 nvarchar characters take 900 bytes.
            AlterColumn("dbo.Licenses", "EncryptedLicenseInfo", c => c.String(nullable: false, maxLength: 450));
            AlterColumn("dbo.Logs", "RobotName", c => c.String(maxLength: 255));
            // Unique, so this step fails if two license rows already hold the same encrypted text.
            CreateIndex("dbo.Licenses", "EncryptedLicenseInfo", unique: true);
            CreateIndex("dbo.Logs", new[] { "TimeStamp", "RobotName" }, name: "IX_Robot");
            CreateIndex("dbo.Logs", new[] { "TimeStamp", "JobKey" }, name: "IX_Job");
        }
        
        public override void Down()
        {
            DropIndex("dbo.Logs", "IX_Job");
            DropIndex("dbo.Logs", "IX_Robot");
            DropIndex("dbo.Licenses", new[] { "EncryptedLicenseInfo" });
            // Columns are altered back only after the index drops, since SQL Server will not alter
            // a column that an index depends on.
            AlterColumn("dbo.Logs", "RobotName", c => c.String());
            AlterColumn("dbo.Licenses", "EncryptedLicenseInfo", c => c.String());
        }
    }
}
