/*
 * Limits the length of AuditLogEntities.EntityName and indexes it with EntityId; Down undoes both
 * in reverse order.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Audit_Add_Indexes : DbMigration
    {
        public override void Up()
        {
            // An unlimited-length string cannot be an index key column, so the length is set
            // before the index is created.
            AlterColumn("dbo.AuditLogEntities", "EntityName", c => c.String(maxLength: 256));
            CreateIndex("dbo.AuditLogEntities", new[] { "EntityId", "EntityName" }, name: "IX_EntityNameAndId");
        }
        
        public override void Down()
        {
            // The index is removed first, because the column goes back to unlimited length.
            DropIndex("dbo.AuditLogEntities", "IX_EntityNameAndId");
            AlterColumn("dbo.AuditLogEntities", "EntityName", c => c.String());
        }
    }
}
