namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Add_Nuget_Repository : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            CreateTable(
                "dbo.PackageDefinitions",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        CreatorUserId = c.Long(),
                        ComparableVersion = c.Int(nullable: false),
                        DeleterUserId = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        LastModifierUserId = c.Long(),
                        LastModificationTime = c.DateTime(),
                        LastProcessorUserId = c.Long(),
                        DeletionTime = c.DateTime(),
                        IsDeleted = c.Boolean(nullable: false),
                        Identifier = c.String(nullable: false, maxLength: 128),
                        Version = c.String(nullable: false, maxLength: 64),
                        Description = c.String(nullable: false, maxLength: 512),
                        Title = c.String(maxLength: 256),
                        Authors = c.String(nullable: false),
                        Owners = c.String(),
                        ProjectUrl = c.String(maxLength: 2083),
                        IconUrl = c.String(maxLength: 2083),
                        LicenseUrl = c.String(maxLength: 2083),
                        IsLatestVersion = c.Boolean(nullable: false),
                        IsAbsoluteLatestVersion = c.Boolean(nullable: false),
                        Published = c.String(),
                        Tags = c.String(),
                        PackageHash = c.String(),
                        PackageType = c.String(maxLength: 20),
                        BlobFileName = c.String(),
                        PackageHashAlgorithm = c.String(),
                        ContentCheckSum = c.String(maxLength: 64),
                        TargetFramework = c.String(maxLength: 2083),
                        FileSize = c.Int(nullable: false),
                        ExposesPackageJson = c.Boolean(nullable: false),
                        Listed = c.Boolean(nullable: false),
                        Purpose = c.String(),
                        TenantId = c.Long(nullable: false),
                        TenantName = c.String(maxLength: 256),
                        Hash = c.String(maxLength: 10),
                        Releases = c.DateTime(nullable: false),
                        OriginalCreationTime = c.DateTime(nullable: false),
                        ReleaseNotes = c.String(),
                        NormalizedVersion = c.String(maxLength: 64),
                        RequireLicenseAcceptance = c.Boolean(nullable: false),
                        IsPrerelease = c.Boolean(nullable: false),
                        SemVer2IsLatest = c.Boolean(nullable: false),
                        SemVer2IsAbsoluteLatest = c.Boolean(nullable: false),
                        IsSemVer2 = c.Boolean(nullable: false),
                        LastUpdated = c.DateTime(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiPackageDefinition_MayHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiPackageDefinition_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id);
            Sql(CreateDefinitionsUniqueIndex);
            CreateIndex("[dbo].[PackageDefinitions]", new[] { "TenantId", "IsDeleted", "Purpose", "Identifier", "ComparableVersion" }, unique: false, name: "IX_PackageDefinitions_TenantId_IsDeleted_Purpose_Identifier_ComparableVersion");
            CreateIndex("[dbo].[PackageDefinitions]", new[] { "TenantId", "IsDeleted", "Purpose", "SemVer2IsAbsoluteLatest" }, unique: false, name: "IX_PackageDefinitions_TenantId_IsDeleted_Purpose_SemVer2IsAbsoluteLatest");
        }
        
        public override void Down()
        {
            Sql(DropDefinitionsUniqueIndex);

            DropIndex("dbo.PackageDefinitions", "IX_PackageDefinitions_TenantId_IsDeleted_Purpose_Identifier_ComparableVersion");
            DropIndex("dbo.PackageDefinitions", "IX_PackageDefinitions_TenantId_IsDeleted_Purpose_SemVer2IsAbsoluteLatest");
            DropTable(
                "dbo.PackageDefinitions",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiPackageDefinition_MayHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiPackageDefinition_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }

        string IMigrationMetadata.Id
        {
            get { return "201812171430228_Add_Nuget_Repository"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_Nuget_Repository));

        private static readonly string CreateDefinitionsUniqueIndex = SqlCommandsHelpers.GetIndexCreateQuery(
            "PackageDefinitions",
            true,
            true,
            new[] { "TenantId", "Purpose", "Identifier", "Version" },
            null);
        private static readonly string DropDefinitionsUniqueIndex = SqlCommandsHelpers.GetIndexDropQuery(
            "PackageDefinitions",
            true,
            new[] { "TenantId", "Purpose", "Identifier", "Version" });
    }
}
