/*
 * Adds a nonclustered index on QueueItems over TenantId, Status and QueueDefinitionId.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    /// <inheritdoc />
    public partial class Optimize_Monitoring_Indexes : DbMigration
    {
        /// <inheritdoc />
        public override void Up()
        {
            // The column order puts TenantId first, so the index can seek on TenantId alone or on
            // TenantId with Status.
            Sql(@"CREATE NONCLUSTERED INDEX [IX_TenantId_Status_QueueDefinitionId]
                  ON [dbo].[QueueItems]
                  (
                    [TenantId],
                    [Status],
                    [QueueDefinitionId]
                  );");
        }

        /// <inheritdoc />
        public override void Down()
        {
            // The index name must match the one created in Up.
            DropIndex("[dbo].[QueueItems]", "IX_TenantId_Status_QueueDefinitionId");
        }
    }
}
