/*
 * Adds an ExternalName column and a nullable, indexed foreign key from AssetValues to
 * CredentialStores, then backfills that key for existing credential values from each tenant's
 * default store. Down removes the key, index and columns again.
 */
using System.Data.Entity.Migrations;
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Add_Asset_CredentialStore : DbMigration
    {
        public override void Up()
        {
            // Both columns are added before the index and foreign key are built on
            // CredentialStoreId.
            AddColumn("dbo.AssetValues", "ExternalName", c => c.String(maxLength: 450));
            AddColumn("dbo.AssetValues", "CredentialStoreId", c => c.Long());
            CreateIndex("dbo.AssetValues", "CredentialStoreId");
            // The foreign key exists before the backfill, so each copied CredentialStoreId must
            // match a CredentialStores row or the update fails. Values of other ValueTypes, or
            // whose tenant has no non-deleted default store with ResourceType 0, keep a null
            // CredentialStoreId.
            AddForeignKey("dbo.AssetValues", "CredentialStoreId", "dbo.CredentialStores", "Id");

            // credential asset values are linked to the tenant's default asset credential store
            Sql(@"
                UPDATE [dbo].[AssetValues]
                SET [CredentialStoreId] = d.[CredentialStoreId]
                FROM [dbo].[AssetValues] AS v
                JOIN [dbo].[Assets] AS a  ON a.[Id] = v.[AssetId]
                JOIN [dbo].[DefaultCredentialStores] AS d ON d.[TenantId] = a.[TenantId]
                WHERE (a.[ValueType] = 5 OR a.[ValueType] = 6)
		        AND (d.[ResourceType] = 0 AND d.[IsDeleted] = 0)");
        }

        public override void Down()
        {
            // The foreign key and index go first because SQL Server will not drop a column they
            // still reference.
            DropForeignKey("dbo.AssetValues", "CredentialStoreId", "dbo.CredentialStores");
            DropIndex("dbo.AssetValues", new[] { "CredentialStoreId" });
            DropColumn("dbo.AssetValues", "CredentialStoreId");
            DropColumn("dbo.AssetValues", "ExternalName");
        }
    }
}
