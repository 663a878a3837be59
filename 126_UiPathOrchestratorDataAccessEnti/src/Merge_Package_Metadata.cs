namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Merge_Package_Metadata : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            DropIndex("dbo.PackageVersions", "UX_PackageVersion_TenantId_DeletionTime_PackageId_Version");
            DropForeignKey("dbo.PackageVersions", "PackageId", "dbo.Packages");
            DropIndex("dbo.PackageVersions", new[] { "PackageId" });
            RenameTable(name: "dbo.PackageVersions", newName: "PackageMetadata");
            AlterTableAnnotations(
                "dbo.PackageMetadata",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Int(nullable: false),
                        Purpose = c.Int(nullable: false),
                        Identifier = c.String(nullable: false, maxLength: 128),
                        Version = c.String(nullable: false, maxLength: 64),
                        Title = c.String(),
                        Description = c.String(),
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
                    { "DynamicFilter_UiPackageMetadata_MustHaveTenant", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                    { "DynamicFilter_UiPackageMetadata_SoftDelete", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                    { "DynamicFilter_UiPackageVersion_MustHaveTenant", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                    { "DynamicFilter_UiPackageVersion_SoftDelete", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                });
            
            AddColumn("dbo.PackageMetadata", "Purpose", c => c.Int(nullable: false));
            AddColumn("dbo.PackageMetadata", "Identifier", c => c.String(nullable: false, maxLength: 128));
            
            Sql(MigrateToMetadata);
            Sql(CreateMetadataUniqueIndex);
            
            DropColumn("dbo.PackageMetadata", "PackageId");
            DropTable("dbo.Packages",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiPackage_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiPackage_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
        
        public override void Down()
        {
            CreateTable(
                "dbo.Packages",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Int(nullable: false),
                        Identifier = c.String(nullable: false, maxLength: 128),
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
                    { "DynamicFilter_UiPackage_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiPackage_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id);
            
            AddColumn("dbo.PackageMetadata", "PackageId", c => c.Long(nullable: false));

            Sql(MigrateFromMetadata);
            Sql(DropMetadataUniqueIndex);

            DropColumn("dbo.PackageMetadata", "Identifier");
            DropColumn("dbo.PackageMetadata", "Purpose");

            AlterTableAnnotations(
                "dbo.PackageMetadata",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Int(nullable: false),
                        Purpose = c.Int(nullable: false),
                        Identifier = c.String(nullable: false, maxLength: 128),
                        Version = c.String(nullable: false, maxLength: 64),
                        Title = c.String(),
                        Description = c.String(),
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
                    { "DynamicFilter_UiPackageMetadata_MustHaveTenant", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                    { "DynamicFilter_UiPackageMetadata_SoftDelete", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                    { "DynamicFilter_UiPackageVersion_MustHaveTenant", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                    { "DynamicFilter_UiPackageVersion_SoftDelete", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                });
            RenameTable(name: "dbo.PackageMetadata", newName: "PackageVersions");
            CreateIndex("dbo.PackageVersions", "PackageId");
            AddForeignKey("dbo.PackageVersions", "PackageId", "dbo.Packages", "Id", cascadeDelete: true);
            CreateIndex("[dbo].[Packages]", new[] { "TenantId", "DeletionTime", "Identifier" }, unique: true, name: "UX_Package_TenantId_DeletionTime_Identifier");
            CreateIndex("[dbo].[PackageVersions]", new[] { "TenantId", "DeletionTime", "PackageId", "Version" }, unique: true, name: "UX_PackageVersion_TenantId_DeletionTime_PackageId_Version");

        }

        private static readonly string CreateMetadataUniqueIndex =
            UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlCommandsHelpers.GetIndexCreateQuery("PackageMetadata", true, true, new[] { "TenantId", "Purpose", "Identifier", "Version" });

        private static readonly string DropMetadataUniqueIndex =
            UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlCommandsHelpers.GetIndexDropQuery("PackageMetadata", true, new[] { "TenantId", "Purpose", "Identifier", "Version" });

        private static readonly string MigrateToMetadata =
            @"
            UPDATE pm
            SET pm.Identifier = p.Identifier, pm.Purpose = 1
            FROM dbo.PackageMetadata pm
            JOIN dbo.Packages p on p.Id = pm.PackageId;";

        private static readonly string MigrateFromMetadata = @"
            DELETE FROM dbo.PackageMetadata
            WHERE Purpose != 1;

            INSERT INTO dbo.Packages(TenantId, Identifier, IsDeleted, CreationTime, CreatorUserId)
            SELECT
                pm.TenantId,
                pm.Identifier,
                IsDeleted = 0,
                pm.CreationTime,
                pm.CreatorUserId
            FROM dbo.PackageMetadata pm
            JOIN (SELECT MIN(Id) AS OldestId
                FROM dbo.PackageMetadata
                GROUP BY TenantId, Identifier) x ON pm.Id = x.OldestId;

            UPDATE pm
            SET pm.PackageId = p.Id
            FROM dbo.PackageMetadata pm
            JOIN dbo.Packages p ON p.TenantId = pm.TenantId AND p.Identifier = pm.Identifier;";

        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(Merge_Package_Metadata));
        
        string IMigrationMetadata.Id
        {
            get { return "201812171427339_Merge_Package_Metadata"; }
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
