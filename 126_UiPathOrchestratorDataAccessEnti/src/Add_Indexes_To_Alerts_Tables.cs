/*
 * Adds two nonclustered indexes for notification lookups on upgrade and drops both on downgrade,
 * in reverse order of creation.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Add_Indexes_To_Alerts_Tables : DbMigration
    {
        public override void Up()
        {
            // Raw SQL is used because this index sorts CreationTime descending, and CreateIndex
            // has no way to set a per-column sort order.
            Sql(@"CREATE NONCLUSTERED INDEX [IX_TenantNotification] ON [dbo].[TenantNotifications]
                (
	                [CreationTime] DESC,
	                [TenantId] ASC,
	                [Severity] ASC,
                    [EntityTypeName] ASC
                )");

            CreateIndex("dbo.UserNotifications", new[] { "TenantNotificationId", "UserId", "TenantId" }, name: "IX_Notifications");
        }
        
        public override void Down()
        {
            DropIndex("dbo.UserNotifications", "IX_Notifications");
            DropIndex("dbo.TenantNotifications", "IX_TenantNotification");
        }
    }
}
