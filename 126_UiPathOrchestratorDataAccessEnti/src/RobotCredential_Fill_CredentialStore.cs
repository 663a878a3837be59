/*
 * Fills each robot credential's missing credential store from its tenant's default robot store,
 * then makes the column required with cascade delete; Down makes it optional again without
 * cascade.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class RobotCredential_Fill_CredentialStore : DbMigration
    {
        public override void Up()
        {
            // Credentials reach a store through their robot's TenantId; only stores whose
            // ResourceType is Robot and not deleted count, and credentials that already have a
            // store are untouched. With several matches, SQL Server picks one.
            Sql($@"
    UPDATE [dbo].[RobotCredentials]
	SET CredentialStoreId = d.CredentialStoreId
	FROM [dbo].[RobotCredentials] AS c
	JOIN [dbo].[Robots] AS r  ON r.Id = c.RobotId
	JOIN [dbo].[DefaultCredentialStores] AS d ON d.TenantId = r.TenantId
	WHERE (d.[ResourceType] = {UiPath.Orchestrator.Core.Entities.DefaultCredentialStore.ResourceType.Robot} AND d.IsDeleted = 0)
        AND c.CredentialStoreId IS NULL");
            DropForeignKey("dbo.RobotCredentials", "CredentialStoreId", "dbo.CredentialStores");
            DropIndex("dbo.RobotCredentials", new[] { "CredentialStoreId" });
            // Fails if any credential stayed null, for example when its tenant has no such default
            // store.
            AlterColumn("dbo.RobotCredentials", "CredentialStoreId", c => c.Long(nullable: false));
            CreateIndex("dbo.RobotCredentials", "CredentialStoreId");
            AddForeignKey("dbo.RobotCredentials", "CredentialStoreId", "dbo.CredentialStores", "Id", cascadeDelete: true);
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.RobotCredentials", "CredentialStoreId", "dbo.CredentialStores");
            DropIndex("dbo.RobotCredentials", new[] { "CredentialStoreId" });
            AlterColumn("dbo.RobotCredentials", "CredentialStoreId", c => c.Long());
            CreateIndex("dbo.RobotCredentials", "CredentialStoreId");
            AddForeignKey("dbo.RobotCredentials", "CredentialStoreId", "dbo.CredentialStores", "Id");
        }
    }
}
