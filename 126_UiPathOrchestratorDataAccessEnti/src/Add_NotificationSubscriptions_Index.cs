/*
 * Creates a nonclustered index on NotificationSubscriptions keyed by NotificationName and then
 * TenantId, with UserId as an included column, and drops it on rollback.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;

    public partial class Add_NotificationSubscriptions_Index : DbMigration
    {
        public override void Up()
        {
            // The INCLUDE column lets queries by name and tenant read UserId from the index alone.
            Sql(@"CREATE NONCLUSTERED INDEX IX_NotificationName_TenantId
                ON [dbo].[NotificationSubscriptions]
                (
                    [NotificationName], 
                    [TenantId]
                )
                INCLUDE 
                (
                    [UserId]
                );");
        }
        
        public override void Down()
        {
            DropIndex("[dbo].[NotificationSubscriptions]", "IX_NotificationName_TenantId");
        }
    }
}
