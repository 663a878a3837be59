/*
 * Removes the length limit on Licenses.EncryptedLicenseInfo; the index on it has to be dropped
 * first, because an unlimited-length column cannot be an index key.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Increase_EncryptedLicenseInfo_Column_Length : DbMigration
    {
        public override void Up()
        {
            DropIndex("dbo.Licenses", new[] { "EncryptedLicenseInfo" });
            AlterColumn("dbo.Licenses", "EncryptedLicenseInfo", c => c.String(nullable: false));
        }
        
        public override void Down()
        {
            // Length is restored before the unique index is recreated; values over 450 characters
            // or duplicate values would not fit these restored rules.
            AlterColumn("dbo.Licenses", "EncryptedLicenseInfo", c => c.String(nullable: false, maxLength: 450));
            CreateIndex("dbo.Licenses", "EncryptedLicenseInfo", unique: true);
        }
    }
}
