/*
 * Drops the LastProcessingOn column from dbo.QueueItems and sets spGetNextQueueItemByPriority to
 * the script from the RemovedLastProcessingOn group. Down adds the column back and restores the
 * QueuesEnhancements script, the same one that Queues_GetNextItem_Enhancement.Up installs. This
 * keeps the chain of procedure versions in step during rollback.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;

    public partial class Remove_LastProcessingOn_Field_From_QueueItems_Table : DbMigration
    {
        public override void Up()
        {
            // Any data in the column is lost, and Down cannot bring it back.
            DropColumn("dbo.QueueItems", "LastProcessingOn");
            AlterStoredProcedure(
                "dbo.spGetNextQueueItemByPriority",
                p => new
                    {
                        tenantId = p.Guid(),
                        now = p.DateTimeOffset(),
                        queueDefinitionId = p.Long(),
                    },
                body:
                    TSql.GetSqlFromResouce("RemovedLastProcessingOn", "Alter_GetNextItemByPriority_StoredProcedure.sql"));
        }
        
        public override void Down()
        {
            // The re-added column is a nullable string of up to 50 characters with no default, so
            // existing rows get NULL.
            AddColumn("dbo.QueueItems", "LastProcessingOn", c => c.String(maxLength: 50));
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
    }
}
