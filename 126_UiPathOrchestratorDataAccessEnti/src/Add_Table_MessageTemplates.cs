/*
 * Schema migration that creates the MessageTemplates table with a soft-delete filter annotation
 * and a unique name index per tenant, and removes both when rolled back.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public sealed partial class Add_Table_MessageTemplates : DbMigration
    {
        public override void Up()
        {
            // Only Name, IsDeleted and CreationTime are required; the annotation registers a
            // soft-delete dynamic filter for the table.
            CreateTable(
                "dbo.MessageTemplates",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 256),
                        Subject = c.String(),
                        TenantId = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleterUserId = c.Long(),
                        DeletionTime = c.DateTime(),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserId = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiMessageTemplate_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id);
            
            // Name is unique within each TenantId, not across all tenants.
            CreateIndex("dbo.MessageTemplates", new[] { "TenantId", "Name" }, unique: true, name: "IX_TenantId_Name");
        }
        
        /// <summary>
        /// Down undoes Up in reverse order.
        /// </summary>
        public override void Down()
        {
            // The index is dropped before the table it belongs to.
            DropIndex("dbo.MessageTemplates", "IX_TenantId_Name");
            // The same annotation given in Up is passed back here so that it is removed together
            // with the table.
            DropTable("dbo.MessageTemplates",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiMessageTemplate_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
