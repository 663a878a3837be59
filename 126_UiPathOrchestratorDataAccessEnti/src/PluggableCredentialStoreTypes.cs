/*
 * Changes CredentialStores.Type from an integer code to a string name, converting existing rows,
 * and Down converts back. Both directions follow the same order: remove the unique index over
 * TenantId, Type and AdditionalConfiguration, rename the old column aside, add the new Type, copy
 * converted values into it, drop the renamed column, then recreate the index.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class PluggableCredentialStoreTypes : DbMigration
    {
        public override void Up()
        {
            // Runs first because the index covers Type, which is renamed and dropped below.
            Sql(global::UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlCommandsHelpers.GetIndexDropQuery("CredentialStores", uniqueConstraint: true, indexColumns: new[]
            {
                "TenantId",
                "Type",
                "AdditionalConfiguration"
            }));
            Sql("EXEC sp_rename 'dbo.CredentialStores.Type', 'TypeEnum', 'COLUMN'"); 
            AddColumn("dbo.CredentialStores", "Type", c => c.String(nullable: false, maxLength: 450));
            // Code 1 becomes the CyberArk name; every other code, such as 0 or 2, becomes the
            // Database name.
            Sql($@"UPDATE dbo.CredentialStores SET Type = 
                CASE TypeEnum WHEN 1 THEN '{UiPath.Orchestrator.Core.Services.CredentialStores.CredentialStoreType.CyberArk}' ELSE '{UiPath.Orchestrator.Core.Services.CredentialStores.CredentialStoreType.Database}' END");
            DropColumn("dbo.CredentialStores", "TypeEnum");
            // Rebuilt over the new string column once every row has its value.
            Sql(global::UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlCommandsHelpers.GetIndexCreateQuery("CredentialStores", uniqueConstraint: true, nullValuesNotDistinct: true, indexColumns: new[]
            {
                "TenantId",
                "Type"  ,
                "AdditionalConfiguration"
            }, includeColumns: null));
        }
        
        public override void Down()
        {
            Sql(global::UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlCommandsHelpers.GetIndexDropQuery("CredentialStores", uniqueConstraint: true, indexColumns: new[]
            {
                "TenantId",
                "Type",
                "AdditionalConfiguration"
            }));
            Sql("EXEC sp_rename 'dbo.CredentialStores.Type', 'TypeString', 'COLUMN'"); 
            AddColumn("dbo.CredentialStores", "Type", c => c.Int(nullable: false));            
            // Only the CyberArk name maps back to 1; any other string becomes 0, so a code of 2
            // from before Up comes back as 0.
            Sql($@"UPDATE dbo.CredentialStores SET Type = 
                CASE TypeString WHEN '{UiPath.Orchestrator.Core.Services.CredentialStores.CredentialStoreType.CyberArk}' THEN 1 ELSE 0 END");
            DropColumn("dbo.CredentialStores", "TypeString");
            Sql(global::UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlCommandsHelpers.GetIndexCreateQuery("CredentialStores", uniqueConstraint: true, nullValuesNotDistinct: true, indexColumns: new[]
            {
                "TenantId",
                "Type"  ,
                "AdditionalConfiguration"
            }, includeColumns: null));
        }
    }
}
