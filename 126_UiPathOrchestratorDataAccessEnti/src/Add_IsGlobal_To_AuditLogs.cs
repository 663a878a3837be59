namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class Add_IsGlobal_To_AuditLogs : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("dbo.AuditLogs", "IsGlobal", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.AuditLogs", "IsGlobal");
        }
    }
}
