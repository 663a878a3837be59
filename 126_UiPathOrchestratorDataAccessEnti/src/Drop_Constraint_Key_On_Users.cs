namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class Drop_Constraint_Key_On_Users : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            DropIndex("dbo.Users", new[] { "Key" });
            AlterColumn("dbo.Users", "Key", c => c.Guid(nullable: false));
            CreateIndex("dbo.Users", "Key", unique: true);
        }
        
        public override void Down()
        {
            DropIndex("dbo.Users", new[] { "Key" });
            AlterColumn("dbo.Users", "Key", c => c.Guid());
            CreateIndex("dbo.Users", "Key", unique: true);
        }
    }
}
