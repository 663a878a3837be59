namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Add_Properties_To_OrganizationUnits : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
        {
            get { return "201907050047223_Add_Properties_To_OrganizationUnits"; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(Add_Properties_To_OrganizationUnits));
        
        public override void Up()
        {
            this.AlterTableAnnotations("dbo.OrganizationUnits",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        ParentId = c.Int(),
                        TenantId = c.Long(),
                        Code = c.String(nullable: false, maxLength: 95),
                        DisplayName = c.String(nullable: false, maxLength: 128),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleterUserId = c.Long(),
                        DeletionTime = c.DateTime(),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserId = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                        ProvisionType = c.Int(nullable: false),
                        PermissionModel = c.Int(nullable: false),
                        Description = c.String(maxLength: 500),
                        Discriminator = c.String(nullable: false, maxLength: 128),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiOrganizationUnit_MayHaveTenant", 
                        new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                    { 
                        "DynamicFilter_UiOrganizationUnit_SoftDelete", 
                        new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            AddColumn("dbo.OrganizationUnits", "ProvisionType", c => c.Int(nullable: false, defaultValue: 0));
            AddColumn("dbo.OrganizationUnits", "PermissionModel", c => c.Int(nullable: false, defaultValue: 0));
            AddColumn("dbo.OrganizationUnits", "Description", c => c.String(maxLength: 500));
            AddColumn("dbo.OrganizationUnits", "Discriminator", c => c.String(nullable: false, maxLength: 128, defaultValue: "UiOrganizationUnit"));
            DropIndex("dbo.OrganizationUnits", "IX_OrganizationUnitDisplayName");
            CreateIndex(
                "dbo.OrganizationUnits",
                new[] {"TenantId", "ParentId", "DisplayName", "DeletionTime"},
                unique: true,
                name: "UX_OrganizationUnitDisplayName");
            
            CreateIndex("dbo.OrganizationUnits", new[] { "ProvisionType", "TenantId" }, name: "IX_OrganizationUnitProvisionType");
            CreateIndex("dbo.OrganizationUnits", new[] { "PermissionModel", "TenantId" }, name: "IX_OrganizationUnitPermissionModel");
        }
        
        public override void Down()
        {
            DropIndex("dbo.OrganizationUnits", "UX_OrganizationUnitDisplayName");
            CreateIndex(
                "dbo.OrganizationUnits",
                new[] {"DisplayName", "TenantId", "DeletionTime"},
                unique: true,
                name: "IX_OrganizationUnitDisplayName");
            
            DropIndex("dbo.OrganizationUnits", "IX_OrganizationUnitProvisionType");
            DropIndex("dbo.OrganizationUnits", "IX_OrganizationUnitPermissionModel");
            DropColumn("dbo.OrganizationUnits", "Discriminator");
            DropColumn("dbo.OrganizationUnits", "Description");
            DropColumn("dbo.OrganizationUnits", "PermissionModel");
            DropColumn("dbo.OrganizationUnits", "ProvisionType");
            this.AlterTableAnnotations("dbo.OrganizationUnits",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        ParentId = c.Int(),
                        TenantId = c.Long(),
                        Code = c.String(nullable: false, maxLength: 95),
                        DisplayName = c.String(nullable: false, maxLength: 128),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleterUserId = c.Long(),
                        DeletionTime = c.DateTime(),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserId = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                        ProvisionType = c.Int(),
                        PermissionModel = c.Int(),
                        Discriminator = c.String(nullable: false, maxLength: 128),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiOrganizationUnit_MayHaveTenant", 
                        new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null)
                    },
                    { 
                        "DynamicFilter_UiOrganizationUnit_SoftDelete", 
                        new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null)
                    },
                });
            
        }
    }
}
