namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Create_JobTriggers_Table : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Create_JobTriggers_Table));

        public override void Up()
        {
            CreateTable(
                "dbo.JobTriggers",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Int(nullable: false),
                        OrganizationUnitId = c.Long(nullable: false),
                        JobId = c.Long(nullable: false),
                        TriggerType = c.Int(nullable: false),
                        ResumeVersion = c.Int(nullable: false),
                        ItemId = c.Long(),
                        ResumeTime = c.DateTime(),
                        ResumeArguments = c.String(),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_JobTriggers_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_JobTriggers_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id, name: "PK_JobTriggers", clustered: false)
                .Index(t => new { t.TenantId, t.OrganizationUnitId, t.TriggerType, t.ItemId, t.ResumeTime }, clustered: true)
                .Index(t => t.JobId)
                .Index(t => new { t.ItemId, t.TriggerType })
                .ForeignKey("dbo.Jobs", t => t.JobId);
            
            AddColumn("dbo.Jobs", "PersistenceId", c => c.Guid());
            AddColumn("dbo.Jobs", "ResumeVersion", c => c.Int());
            AddColumn("dbo.Jobs", "SuspendBlobType", c => c.Int());
            AddColumn("dbo.Jobs", "PersistenceLocationVersion", c => c.Int());
            Sql("CREATE UNIQUE INDEX IX_Jobs_PersistenceId ON dbo.Jobs (PersistenceId) WHERE PersistenceId IS NOT NULL");
            Sql("CREATE INDEX IX_QueueItems_AncestorId ON dbo.QueueItems (AncestorId) WHERE AncestorId IS NOT NULL");
        }
        
        public override void Down()
        {
            DropIndex("dbo.QueueItems", "IX_QueueItems_AncestorId");
            DropIndex("dbo.Jobs", "IX_Jobs_PersistenceId");
            DropColumn("dbo.Jobs", "PersistenceLocationVersion");
            DropColumn("dbo.Jobs", "SuspendBlobType");
            DropColumn("dbo.Jobs", "ResumeVersion");
            DropColumn("dbo.Jobs", "PersistenceId");
            DropTable("dbo.JobTriggers",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiJobTrigger_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiJobTrigger_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201907020730213_Create_JobTriggers_Table"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
