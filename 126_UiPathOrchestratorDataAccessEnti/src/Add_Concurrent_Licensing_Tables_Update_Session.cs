namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Add_Concurrent_Licensing_Tables_Update_Session : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(Add_Concurrent_Licensing_Tables_Update_Session));
        
        public override void Up()
        {
            CreateTable(
                "dbo.RobotLicenseLogs",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        RobotId = c.Long(nullable: false),
                        Time = c.DateTime(nullable: false),
                        EndTime = c.DateTime(nullable: false),
                        ConcurrentLicenses = c.Int(nullable: false),
                        TenantId = c.Int(nullable: false),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                {
                    { "DynamicFilter_UiRobotLicenseLog_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Robots", t => t.RobotId, cascadeDelete: true)
                .ForeignKey("dbo.Tenants", t => t.TenantId, cascadeDelete: true)
                .Index(t => t.RobotId)
                .Index(t => t.TenantId);
            
            CreateTable(
                "dbo.RobotLicenses",
                c => new
                    {
                        RobotId = c.Long(nullable: false),
                        ConcurrentLicenses = c.Int(nullable: false),
                        LastUpdated = c.DateTime(nullable: false),
                        TenantId = c.Int(nullable: false),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                {
                    { "DynamicFilter_UiRobotLicense_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.RobotId)
                .ForeignKey("dbo.Robots", t => t.RobotId)
                .ForeignKey("dbo.Tenants", t => t.TenantId, cascadeDelete: true)
                .Index(t => t.RobotId)
                .Index(t => t.TenantId);
            
            AddColumn("dbo.Sessions", "IsUnresponsive", c => c.Boolean(nullable: false));
            Sql(UpdateSessionsSql);
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.RobotLicenses", "TenantId", "dbo.Tenants");
            DropForeignKey("dbo.RobotLicenses", "RobotId", "dbo.Robots");
            DropForeignKey("dbo.RobotLicenseLogs", "TenantId", "dbo.Tenants");
            DropForeignKey("dbo.RobotLicenseLogs", "RobotId", "dbo.Robots");
            DropIndex("dbo.RobotLicenses", new[] { "TenantId" });
            DropIndex("dbo.RobotLicenses", new[] { "RobotId" });
            DropIndex("dbo.RobotLicenseLogs", new[] { "TenantId" });
            DropIndex("dbo.RobotLicenseLogs", new[] { "RobotId" });
            DropColumn("dbo.Sessions", "IsUnresponsive");
            DropTable("dbo.RobotLicenses",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                {
                    { "DynamicFilter_UiRobotLicense_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.RobotLicenseLogs",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                {
                    { "DynamicFilter_UiRobotLicenseLog_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
        const string UpdateSessionsSql = "UPDATE [dbo].[Sessions] SET [IsUnresponsive] = 1 WHERE ReportingTime < DATEADD(minute, -2, GETUTCDATE());";
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
        {
            get { return "201712131229445_Add_Concurrent_Licensing_Tables_Update_Session"; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
