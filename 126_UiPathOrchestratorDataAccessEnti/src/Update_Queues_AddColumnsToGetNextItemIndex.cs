/*
 * Rebuilds IX_QueueItems_GetNextItem on QueueItems with a wider key on upgrade and restores the
 * three-column key on downgrade.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Update_Queues_AddColumnsToGetNextItemIndex : DbMigration
    {
        public override void Up()
        {
            // The old index is dropped first because the new one reuses its name on the same
            // table.
            DropIndex("dbo.QueueItems", "IX_QueueItems_GetNextItem");
            // QueueDefinitionId and Status now lead, so a lookup that fixes both can seek to
            // matching rows already ordered by Priority, DueDate and Id.
            CreateIndex("dbo.QueueItems",
                new[]
                {
                    "QueueDefinitionId",
                    "Status",
                    "Priority",
                    "DueDate",
                    "Id",
                    "DeferDate"
                },
                name: "IX_QueueItems_GetNextItem");
        }

        public override void Down()
        {
            DropIndex("dbo.QueueItems", "IX_QueueItems_GetNextItem");
            CreateIndex("dbo.QueueItems",
                new[]
                {
                    "Priority",
                    "DueDate",
                    "Id"
                },
                name: "IX_QueueItems_GetNextItem");
        }
    }
}
