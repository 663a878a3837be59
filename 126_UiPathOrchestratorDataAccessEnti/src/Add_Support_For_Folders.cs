namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class Add_Support_For_Folders : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_Support_For_Folders));
        
        string IMigrationMetadata.Id
        {
            get { return "201907291343391_Add_Support_For_Folders"; }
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
            Sql(@"DELETE uou 
                FROM [dbo].[UserOrganizationUnits] uou
                LEFT JOIN [dbo].[Users] u ON u.[Id] = uou.[UserId]
                LEFT JOIN [dbo].[OrganizationUnits] ou ON ou.[Id] = uou.[OrganizationUnitId]
                WHERE u.[Id] IS NULL OR ou.[Id] IS NULL"
            );

            AlterTableAnnotations(
                "dbo.UserOrganizationUnits",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Int(),
                        OrganizationUnitId = c.Long(nullable: false),
                        UserId = c.Long(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                        RoleId = c.Int(),
                        Discriminator = c.String(nullable: false, maxLength: 128),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_UiUserOrganizationUnitRole_MayHaveTenant", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                    { "DynamicFilter_UiUserOrganizationUnitRole_SoftDelete", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                });

            AddColumn("dbo.UserOrganizationUnits", "RoleId", c => c.Int());
            AddColumn("dbo.UserOrganizationUnits", "Discriminator", c => c.String(nullable: false, maxLength: 128, defaultValue: "UserOrganizationUnit"));
            AddColumn("dbo.UserOrganizationUnits", "DeletionTime", c => c.DateTime());
            AddColumn("dbo.UserOrganizationUnits", "DeleterUserId", c => c.Long());

            Sql(@"UPDATE [dbo].[UserOrganizationUnits]
                  SET [DeletionTime] = [CreationTime] 
                  WHERE [IsDeleted] = 1 AND [DeletionTime] IS NULL"
            );

            CreateIndex("dbo.UserOrganizationUnits", "RoleId");
            CreateIndex("dbo.UserOrganizationUnits", new[] { "OrganizationUnitId", "UserId", "RoleId", "DeletionTime" }, unique: true);

            AddForeignKey("dbo.UserOrganizationUnits", "OrganizationUnitId", "dbo.OrganizationUnits", "Id", cascadeDelete: true);
            AddForeignKey("dbo.UserOrganizationUnits", "RoleId", "dbo.Roles", "Id");
            AddForeignKey("dbo.UserOrganizationUnits", "UserId", "dbo.Users", "Id", cascadeDelete: true);
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.UserOrganizationUnits", "UserId", "dbo.Users");
            DropForeignKey("dbo.UserOrganizationUnits", "RoleId", "dbo.Roles");
            DropForeignKey("dbo.UserOrganizationUnits", "OrganizationUnitId", "dbo.OrganizationUnits");
            DropIndex("dbo.UserOrganizationUnits", new[] { "OrganizationUnitId", "UserId", "RoleId", "DeletionTime" });
            DropIndex("dbo.UserOrganizationUnits", new[] { "RoleId" });

            DropColumn("dbo.UserOrganizationUnits", "DeleterUserId");
            DropColumn("dbo.UserOrganizationUnits", "DeletionTime");
            DropColumn("dbo.UserOrganizationUnits", "Discriminator");
            DropColumn("dbo.UserOrganizationUnits", "RoleId");

            AlterTableAnnotations(
                "dbo.UserOrganizationUnits",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Int(),
                        OrganizationUnitId = c.Long(nullable: false),
                        UserId = c.Long(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                        RoleId = c.Int(),
                        Discriminator = c.String(nullable: false, maxLength: 128),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_UiUserOrganizationUnitRole_MayHaveTenant", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                    { "DynamicFilter_UiUserOrganizationUnitRole_SoftDelete", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                });
        }
    }
}
