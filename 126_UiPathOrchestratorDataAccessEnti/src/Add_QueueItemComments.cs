namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System; 
    using System.CodeDom.Compiler; 
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources; 
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Add_QueueItemComments : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_QueueItemComments));
        
        public override void Up()
        {
            CreateTable(
                "dbo.QueueItemComments",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Int(nullable: false),
                        OrganizationUnitId = c.Long(nullable: false),
                        QueueItemId = c.Long(nullable: false),
                        Body = c.String(),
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
                    { "DynamicFilter_UiQueueItemComment_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiQueueItemComment_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiQueueItemComment_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Users", t => t.CreatorUserId)
                .ForeignKey("dbo.QueueItems", t => t.QueueItemId, cascadeDelete: true)
                .Index(t => t.QueueItemId)
                .Index(t => t.CreatorUserId);
            
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.QueueItemComments", "QueueItemId", "dbo.QueueItems");
            DropForeignKey("dbo.QueueItemComments", "CreatorUserId", "dbo.Users");
            DropIndex("dbo.QueueItemComments", new[] { "CreatorUserId" });
            DropIndex("dbo.QueueItemComments", new[] { "QueueItemId" });
            DropTable("dbo.QueueItemComments", new Dictionary<string, object>
                {
                    { "DynamicFilter_UiQueueItemComment_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiQueueItemComment_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiQueueItemComment_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201708311346591_Add_QueueItemComments"; }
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
