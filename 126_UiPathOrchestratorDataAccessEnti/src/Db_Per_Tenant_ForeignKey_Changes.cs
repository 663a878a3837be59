/*
 * Prepares AuditLogEntities for tenant scoping. On upgrade it removes the tenant foreign keys on
 * RobotLicenseLogs and RobotLicenses and records a dynamic filter annotation. It then adds a
 * nullable TenantId column and swaps the two-column index for one that ends in TenantId. Down
 * undoes each of these steps.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    
    public partial class Db_Per_Tenant_ForeignKey_Changes : DbMigration
    {
        public override void Up()
        {
            // Only the constraints are dropped and the TenantId columns stay on both tables, which
            // lets Down add the keys back onto them.
            DropForeignKey("dbo.RobotLicenseLogs", "TenantId", "dbo.Tenants");
            DropForeignKey("dbo.RobotLicenses", "TenantId", "dbo.Tenants");
            // The named two-column index is dropped so that the new three-column index can take
            // its place.
            DropIndex("dbo.AuditLogEntities", "IX_EntityNameAndId");
            // Only annotation metadata changes here. The column list restates the table's existing
            // shape, and the filter annotation goes from no value to the filter definition type
            // name.
            AlterTableAnnotations(
                "dbo.AuditLogEntities",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        EntityId = c.String(maxLength: 256),
                        CreatorUserId = c.Long(),
                        AuditLogId = c.Long(),
                        EntityName = c.String(),
                        EntityType = c.Int(nullable: false),
                        AuditType = c.Int(),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiAuditLogEntity_MayHaveTenant",
                        new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            // The column is nullable, so existing audit rows get no tenant value.
            AddColumn("dbo.AuditLogEntities", "TenantId", c => c.Int());
            // No name is given, so EF derives the index name from the columns; Down has to drop it
            // by the same column list.
            CreateIndex("dbo.AuditLogEntities", new[] { "EntityId", "EntityName", "TenantId" });
        }
        
        public override void Down()
        {
            AddForeignKey("dbo.RobotLicenseLogs", "TenantId", "dbo.Tenants");
            AddForeignKey("dbo.RobotLicenses", "TenantId", "dbo.Tenants");
            DropIndex("dbo.AuditLogEntities", new[] { "EntityId", "EntityName", "TenantId" });
            // The index is dropped first because it covers TenantId, which this line removes.
            DropColumn("dbo.AuditLogEntities", "TenantId");
            AlterTableAnnotations(
                "dbo.AuditLogEntities",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        EntityId = c.String(maxLength: 256),
                        CreatorUserId = c.Long(),
                        AuditLogId = c.Long(),
                        EntityName = c.String(),
                        EntityType = c.Int(nullable: false),
                        AuditType = c.Int(),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiAuditLogEntity_MayHaveTenant",
                        new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null)
                    },
                });
            
            // The original named index is restored last, after TenantId is gone.
            CreateIndex("dbo.AuditLogEntities", new[] { "EntityId", "EntityName" }, name: "IX_EntityNameAndId");
        }
    }
}
