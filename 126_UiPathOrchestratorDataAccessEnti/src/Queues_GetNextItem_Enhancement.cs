/*
 * Adds a composite index on dbo.QueueItems and swaps the body of spGetNextQueueItemByPriority for
 * a new script. Down drops the index and reloads the earlier script. Both directions declare the
 * same three parameters, so only the procedure body changes. Each body is read through
 * TSql.GetSqlFromResouce, keyed by a group name and a file name.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;
    
    public partial class Queues_GetNextItem_Enhancement : DbMigration
    {
        public override void Up()
        {
            // Key order matters here: queries that filter on QueueDefinitionId and Status can seek
            // on the leading columns before DeferDate, DueDate and Priority.
            CreateIndex("dbo.QueueItems", new[] { "QueueDefinitionId", "Status", "DeferDate", "DueDate", "Priority" }, name: "IX_QueueItems_GetNextItem");
            // tenantId, now and queueDefinitionId map to Guid, DateTimeOffset and long parameters,
            // and the resource script supplies the whole body.
            AlterStoredProcedure(
                "dbo.spGetNextQueueItemByPriority",
                p => new
                    {
                        tenantId = p.Guid(),
                        now = p.DateTimeOffset(),
                        queueDefinitionId = p.Long(),
                    },
                body:
                    TSql.GetSqlFromResouce("QueuesEnhancements", "Alter_GetNextItemByPriority_StoredProcedure.sql"));
        }
        
        public override void Down()
        {
            DropIndex("dbo.QueueItems", "IX_QueueItems_GetNextItem");
            // Reloads the script from the AddQueueItemsOutput group, which Up had replaced.
            AlterStoredProcedure(
                "dbo.spGetNextQueueItemByPriority",
                p => new
                    {
                        tenantId = p.Guid(),
                        now = p.DateTimeOffset(),
                        queueDefinitionId = p.Long(),
                    },
                body:
                    TSql.GetSqlFromResouce("AddQueueItemsOutput", "Alter_GetNextItemByPriority_StoredProcedure.sql"));
        }
    }
}
