namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.SqlServer;
    using System.Linq;
    using System.Resources;
    using Newtonsoft.Json;
    using UiPath.Orchestrator.Core.Services.CredentialStores;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Types;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Add_DefaultCredentialStores_Table : DbLegacyMigration, IMigrationMetadata
    {
        public const string DefaultCyberArkStoreName = "CyberArk Default";

        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_DefaultCredentialStores_Table));
        
        public override void Up()
        {
            this.CreateTable(
                "dbo.DefaultCredentialStores",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Int(nullable: false),
                        ResourceType = c.Int(nullable: false),
                        CredentialStoreId = c.Long(nullable: false),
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
                        { "DynamicFilter_DefaultCredentialStore_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_DefaultCredentialStore_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.CredentialStores", t => t.CredentialStoreId)
                .Index(t => t.CredentialStoreId);

            this.Sql(SqlCommandsHelpers.GetIndexCreateQuery("DefaultCredentialStores", true, true, new[] { "TenantId", "ResourceType" }));
            this.Sql("DELETE FROM dbo.CredentialStores");

            var type = CredentialStoreType.Database;
            var configuration = string.Empty;
            var appSettingType = GetAppSettingsValue(Vault.Type);
            var name = CredentialStoresConstants.DefaultDatabaseStoreName;

            this.Sql(string.Format(
                        "\r\nINSERT INTO dbo.CredentialStores (TenantId, [Name], [Type], AdditionalConfiguration, IsDeleted, CreationTime)\r\nSELECT Id, '{0}', {1}, NULL, 0, GETUTCDATE()\r\nFROM dbo.Tenants",
                        name,
                        (int)type));

            if (string.Equals("CyberArk", appSettingType, StringComparison.OrdinalIgnoreCase))
            {
                configuration = JsonConvert.SerializeObject(new CyberArkAdditionalConfiguration
                                                            {
                                                                Safe = GetAppSettingsValue(Vault.CyberArk.Safe),
                                                                Folder = GetAppSettingsValue(Vault.CyberArk.Folder),
                                                                ApplicationId = GetAppSettingsValue(Vault.CyberArk.AppId),
                                                            });

                type = CredentialStoreType.CyberArk;
                name = DefaultCyberArkStoreName;

                this.Sql(string.Format(
                             "\r\nINSERT INTO dbo.CredentialStores (TenantId, [Name], [Type], AdditionalConfiguration, IsDeleted, CreationTime)\r\nSELECT Id, '{0}', {1}, '{2}', 0, GETUTCDATE()\r\nFROM dbo.Tenants",
                             name,
                             (int)type,
                             configuration.Replace("'", "''")));
            }

            this.Sql(string.Format(
                        "\r\nINSERT INTO dbo.DefaultCredentialStores (TenantId, ResourceType, CredentialStoreId, IsDeleted, CreationTime)\r\nSELECT t.Id, {0}, c.Id, 0, GETUTCDATE() \r\nFROM Tenants as t, CredentialStores as c\r\nWHERE c.TenantId = t.Id AND c.[Type] = {1} AND c.IsDeleted = 0",
                        (int)ResourceType.Asset,
                        (int)type));

            type = CredentialStoreType.Database;

            this.Sql(string.Format(
                        "\r\nINSERT INTO dbo.DefaultCredentialStores (TenantId, ResourceType, CredentialStoreId, IsDeleted, CreationTime)\r\nSELECT t.Id, {0}, c.Id, 0, GETUTCDATE() \r\nFROM Tenants as t, CredentialStores as c\r\nWHERE c.TenantId = t.Id AND c.[Type] = {1} AND c.IsDeleted = 0",
                        (int)ResourceType.Connection,
                        (int)type));
        }
        
        public override void Down()
        {
            this.Sql(SqlCommandsHelpers.GetIndexDropQuery("DefaultCredentialStores", true, new[] { "TenantId", "ResourceType" }));
            this.DropForeignKey("dbo.DefaultCredentialStores", "CredentialStoreId", "dbo.CredentialStores");
            this.DropIndex("dbo.DefaultCredentialStores", new[] { "CredentialStoreId" });
            this.DropTable(
                "dbo.DefaultCredentialStores",
                removedAnnotations: new Dictionary<string, object>
                    {
                        { "DynamicFilter_DefaultCredentialStore_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_DefaultCredentialStore_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.Sql("TRUNCATE TABLE dbo.CredentialStores");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201905061657337_Add_DefaultCredentialStores_Table"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private enum CredentialStoreType
        {
            Database = 0,
            CyberArk = 1,
        }

        private enum ResourceType
        {
            Asset = 1,
            Connection = 0,
        }

        private static class Vault
        {
            public const string Type = "Vault.Type";

            public static class CyberArk
            {
                public const string Safe = "Vault.CyberArk.Safe";
                public const string Folder = "Vault.CyberArk.Folder";
                public const string AppId = "Vault.CyberArk.AppId";
            }
        }
    }
}
