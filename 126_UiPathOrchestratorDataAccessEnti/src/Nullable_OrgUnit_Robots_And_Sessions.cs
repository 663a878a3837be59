namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Nullable_OrgUnit_Robots_And_Sessions : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            DropIndex("dbo.Robots", "IX_Name");
            AlterTableAnnotations(
                "dbo.Robots",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Long(),
                        MachineId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 255),
                        Username = c.String(maxLength: 255),
                        ExecutionSettings = c.String(maxLength: 255),
                        Description = c.String(maxLength: 100),
                        RobotEnvironments = c.Int(nullable: false),
                        CreatorUserId = c.Int(nullable: false),
                        Type = c.Int(nullable: false),
                        Credential = c.String(maxLength: 500),
                        HostMachines = c.String(),
                        Version = c.String(),
                        UserId = c.Long(),
                        OrganizationUnitId = c.Long(),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleterUserKey = c.Long(),
                        DeletionTime = c.DateTime(),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserKey = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserKey = c.Long(),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiRobot_MayHaveOrganizationUnit", 
                        new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                    { 
                        "DynamicFilter_UiRobot_MustHaveOrganizationUnit", 
                        new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null)
                    },
                });
            
            AlterTableAnnotations(
                "dbo.Sessions",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Long(),
                        ReportingUserId = c.Int(nullable: false),
                        State = c.Int(nullable: false),
                        IsUnresponsive = c.Boolean(nullable: false),
                        RobotId = c.Long(),
                        MachineId = c.Long(),
                        ReportingUserName = c.String(),
                        OrganizationUnitId = c.Long(),
                        ReportingTimeUtc = c.DateTime(nullable: false),
                        Progress = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleterUserKey = c.Long(),
                        DeletionTime = c.DateTime(),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserKey = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserKey = c.Long(),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiSession_MayHaveOrganizationUnit", 
                        new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                    { 
                        "DynamicFilter_UiSession_MustHaveOrganizationUnit", 
                        new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null)
                    },
                });
            
            AlterColumn("dbo.Robots", "OrganizationUnitId", c => c.Long());
            AlterColumn("dbo.Sessions", "OrganizationUnitId", c => c.Long());

            Sql(Clauses.TSql.Indexes.CreateIndex("dbo.Robots", new[] { "Name", "TenantId", "OrganizationUnitId" }, whereClause: "[IsDeleted] = 0 AND [OrganizationUnitId] IS NOT NULL", unique: true, indexName: "UX_Robots_Name_TenantId_OrganizationUnitId", clustered: false));
            Sql(Clauses.TSql.Indexes.CreateIndex("dbo.Robots", new[] { "Name", "TenantId" }, whereClause: "[IsDeleted] = 0 AND [OrganizationUnitId] IS NULL", unique: true, indexName: "UX_Robots_Name_TenantId", clustered: false));
        }
        
        public override void Down()
        {
            DropIndex("dbo.Robots", "UX_Robots_Name_TenantId_OrganizationUnitId");
            DropIndex("dbo.Robots", "UX_Robots_Name_TenantId");
            AlterColumn("dbo.Sessions", "OrganizationUnitId", c => c.Long(nullable: false));
            AlterColumn("dbo.Robots", "OrganizationUnitId", c => c.Long(nullable: false));

            AlterTableAnnotations(
                "dbo.Sessions",
                c => new
                {
                    Id = c.Long(nullable: false, identity: true),
                    TenantId = c.Long(),
                    ReportingUserId = c.Int(nullable: false),
                    State = c.Int(nullable: false),
                    IsUnresponsive = c.Boolean(nullable: false),
                    RobotId = c.Long(),
                    MachineId = c.Long(),
                    ReportingUserName = c.String(),
                    OrganizationUnitId = c.Long(),
                    ReportingTimeUtc = c.DateTime(nullable: false),
                    Progress = c.Int(),
                    IsDeleted = c.Boolean(nullable: false),
                    DeleterUserKey = c.Long(),
                    DeletionTime = c.DateTime(),
                    LastModificationTime = c.DateTime(),
                    LastModifierUserKey = c.Long(),
                    CreationTime = c.DateTime(nullable: false),
                    CreatorUserKey = c.Long(),
                },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiSession_MayHaveOrganizationUnit", 
                        new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null)
                    },
                    { 
                        "DynamicFilter_UiSession_MustHaveOrganizationUnit", 
                        new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            AlterTableAnnotations(
                "dbo.Robots",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Long(),
                        MachineId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 255),
                        Username = c.String(maxLength: 255),
                        ExecutionSettings = c.String(maxLength: 255),
                        Description = c.String(maxLength: 100),
                        RobotEnvironments = c.Int(nullable: false),
                        CreatorUserId = c.Int(nullable: false),
                        Type = c.Int(nullable: false),
                        Credential = c.String(maxLength: 500),
                        HostMachines = c.String(),
                        Version = c.String(),
                        UserId = c.Long(),
                        OrganizationUnitId = c.Long(),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleterUserKey = c.Long(),
                        DeletionTime = c.DateTime(),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserKey = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserKey = c.Long(),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiRobot_MayHaveOrganizationUnit", 
                        new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null)
                    },
                    { 
                        "DynamicFilter_UiRobot_MustHaveOrganizationUnit", 
                        new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });

            CreateIndex("dbo.Robots", new[] { "Name", "TenantId", "DeletionTime", "OrganizationUnitId" }, unique: true, name: "IX_Name");

        }
        
        string IMigrationMetadata.Id
        {
            get { return "201908081044346_Nullable_OrgUnit_Robots_And_Sessions"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(Nullable_OrgUnit_Robots_And_Sessions));

    }
}
