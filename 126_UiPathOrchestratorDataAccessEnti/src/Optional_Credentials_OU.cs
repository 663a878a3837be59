namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Optional_Credentials_OU : System.Data.Entity.Migrations.DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        private readonly System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(Optional_Credentials_OU));
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
        {
            get { return "201908200811052_Optional_Credentials_OU"; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            this.AlterTableAnnotations(
                "dbo.RobotCredentials",
                c => new
                    {
                        Id = c.Long(nullable: false),
                        Name = c.String(maxLength: 100),
                        Value = c.String(maxLength: 1024),
                        Domain = c.String(maxLength: 450),
                        RetryNo = c.Int(nullable: false),
                        OrganizationUnitId = c.Long(),
                        RobotId = c.Long(nullable: false),
                        Type = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleterUserId = c.Long(),
                        DeletionTime = c.DateTime(),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserId = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiRobotCredential_MayHaveOrganizationUnit",
                        new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                    { 
                        "DynamicFilter_UiRobotCredential_MustHaveOrganizationUnit",
                        new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null)
                    },
                });
            
            this.AlterColumn("dbo.RobotCredentials", "OrganizationUnitId", c => c.Long());
        }
        
        public override void Down()
        {
            this.AlterColumn("dbo.RobotCredentials", "OrganizationUnitId", c => c.Long(nullable: false));
            
            this.AlterTableAnnotations(
                "dbo.RobotCredentials",
                c => new
                    {
                        Id = c.Long(nullable: false),
                        Name = c.String(maxLength: 100),
                        Value = c.String(maxLength: 1024),
                        Domain = c.String(maxLength: 450),
                        RetryNo = c.Int(nullable: false),
                        OrganizationUnitId = c.Long(),
                        RobotId = c.Long(nullable: false),
                        Type = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleterUserId = c.Long(),
                        DeletionTime = c.DateTime(),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserId = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiRobotCredential_MayHaveOrganizationUnit",
                        new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null)
                    },
                    { 
                        "DynamicFilter_UiRobotCredential_MustHaveOrganizationUnit",
                        new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
        }
    }
}
