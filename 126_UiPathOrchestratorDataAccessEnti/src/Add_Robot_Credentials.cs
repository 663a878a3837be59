namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Add_Robot_Credentials : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_Robot_Credentials));
        
        string IMigrationMetadata.Id
        {
            get { return "201704211708502_Add_Robot_Credentials"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            this.CreateTable(
                "dbo.RobotCredentials",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        UserName = c.String(maxLength: 100),
                        Password = c.String(maxLength: 192, storeType: "nvarchar"),
                        Status = c.Int(nullable: false),
                        RobotId = c.Long(nullable: false),
                        TenantId = c.Long(),
                        DeleterUserId = c.Long(),
                        DeletionTime = c.DateTime(),
                        IsDeleted = c.Boolean(nullable: false),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserId = c.Long(),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiRobotCredential_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiRobotCredential_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiRobotCredential_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Robots", t => t.RobotId)
                .Index(t => t.RobotId);

            Sql(TSql.GetSqlFromResouce("AddRobotCredentials", "Insert_RobotCredential_Script.sql"));
            Sql(TSql.GetSqlFromResouce("AddRobotCredentials", "Delete_RobotsCredentialsAssets_Script.sql"));
        }
        
        public override void Down()
        {
            Sql(TSql.GetSqlFromResouce("AddRobotCredentials", "Insert_AssetCredentials_Script.sql"));
            DropForeignKey("dbo.RobotCredentials", "RobotId", "dbo.Robots");
            DropIndex("dbo.RobotCredentials", new[] { "RobotId" });
            DropTable("dbo.RobotCredentials",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiRobotCredential_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiRobotCredential_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiRobotCredential_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
