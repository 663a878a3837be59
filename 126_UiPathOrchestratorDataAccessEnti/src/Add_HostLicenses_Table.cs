/*
 * Migration that adds a HostLicenses table and links Licenses rows to it through a new nullable
 * HostLicenseId column with an index and a foreign key. Down undoes these steps in reverse: it
 * deletes linked Licenses rows, drops the key, index and column, then drops the table.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class Add_HostLicenses_Table : DbMigration
    {
        public override void Up()
        {
            // The annotation tags the table with a soft-delete dynamic filter definition. Down
            // removes the same annotation when it drops the table.
            CreateTable(
                "dbo.HostLicenses",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Type = c.String(nullable: false),
                        Active = c.Boolean(nullable: false),
                        Processes = c.Long(),
                        ExpiryDate = c.DateTime(),
                        StartDate = c.DateTime(),
                        CreationTime = c.Long(),
                        LastModificationTime = c.DateTime(nullable: false),
                        LastModificationUserId = c.Long(),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiHostLicense_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id);
            
            // The column is nullable, so existing Licenses rows stay valid with no host license.
            AddColumn("dbo.Licenses", "HostLicenseId", c => c.Long());
            CreateIndex("dbo.Licenses", "HostLicenseId");
            // This comes after CreateTable because the key references HostLicenses.Id.
            AddForeignKey("dbo.Licenses", "HostLicenseId", "dbo.HostLicenses", "Id");
        }
        
        public override void Down()
        {
            // Licenses rows linked to a host license are removed first, before the link column
            // itself is dropped.
            Sql("DELETE FROM Licenses WHERE HostLicenseId IS NOT NULL");
            // The key is dropped before the index, column and table it depends on.
            DropForeignKey("dbo.Licenses", "HostLicenseId", "dbo.HostLicenses");
            DropIndex("dbo.Licenses", new[] { "HostLicenseId" });
            DropColumn("dbo.Licenses", "HostLicenseId");
            DropTable("dbo.HostLicenses",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiHostLicense_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
