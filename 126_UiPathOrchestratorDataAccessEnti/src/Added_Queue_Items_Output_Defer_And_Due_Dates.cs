/*
 * Entity Framework 6 migration that adds defer date, due date, progress and output columns to
 * queue items, removes the queue-level UsePriority flag and the plain next-item procedure, and
 * replaces three stored procedure bodies with SQL fetched through TSql.GetSqlFromResouce by folder
 * and file name. Up applies these changes. Down reverses them, taking procedure bodies from the
 * earlier "AddQueuesTables" scripts instead of "AddQueueItemsOutput". The designer partial
 * supplies the migration Id and the target model read from resources.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;
    
    public partial class Added_Queue_Items_Output_Defer_And_Due_Dates : DbMigration
    {
        public override void Up()
        {
            // Both date columns are nullable DateTimeOffset with precision 7, which is 100 ns
            // resolution, the same type the new deferDate parameter of spSetTransactionStatus
            // takes.
            AddColumn("dbo.QueueItems", "DeferDate", c => c.DateTimeOffset(precision: 7));
            AddColumn("dbo.QueueItems", "DueDate", c => c.DateTimeOffset(precision: 7));
            // String() with no length maps to nvarchar(max) on SQL Server.
            AddColumn("dbo.QueueItems", "Progress", c => c.String());
            AddColumn("dbo.QueueItems", "Output", c => c.String());
            // Dropping the column discards its stored values. Down re-adds it as non-nullable with
            // a default of true, so every existing row comes back as true whatever it held before.
            DropColumn("dbo.QueueDefinitions", "UsePriority");
            
            // After this, spGetNextQueueItemByPriority is the one next-item procedure of the pair
            // that remains.
            DropStoredProcedure("dbo.spGetNextQueueItem");
            
            // The parameter list is identical to the one Down restores, so only the body changes.
            AlterStoredProcedure(
                "dbo.spGetNextQueueItemByPriority",
                p => new
                    {
                        queueDefinitionId = p.Guid(),
                        currentDate = p.DateTimeOffset(precision: 7),
                        transactionNumber = p.Long(),
                    },
                body: TSql.GetSqlFromResouce("AddQueueItemsOutput", "Alter_GetNextItemByPriority_StoredProcedure.sql"));
            
            AlterStoredProcedure(
                "dbo.spGetProcessingHistory",
                p => new
                    {
                        queueItemId = p.Long(),
                    },
                body: TSql.GetSqlFromResouce("AddQueueItemsOutput", "Alter_GetProcessingHistory_StoredProcedure.sql"));
            
            // This signature has ten parameters, five more than Down's version: attemptsMade,
            // deferDate, postponeDecisionTime, decisionTime and output.
            AlterStoredProcedure(
                "dbo.spSetTransactionStatus",
                p => new
                    {
                        priority = p.Int(),
                        attemptsMade = p.Int(),
                        statusUpdateDate = p.DateTimeOffset(precision: 7),
                        deferDate = p.DateTimeOffset(precision: 7),
                        itemId = p.Long(),
                        processingStatus = p.Int(),
                        transactionNumber = p.Long(),
                        postponeDecisionTime = p.DateTimeOffset(precision: 7),
                        decisionTime = p.DateTimeOffset(precision: 7),
                        output = p.String(),
                    },
                body: TSql.GetSqlFromResouce("AddQueueItemsOutput", "Alter_SetProcessingStatus_StoredProcedure.sql"));
        }
        
        public override void Down()
        {
            // Re-adding the flag here lets the recreated procedures below find it in the schema.
            AddColumn("dbo.QueueDefinitions", "UsePriority", c => c.Boolean(nullable: false, defaultValue: true));
            DropColumn("dbo.QueueItems", "Output");
            DropColumn("dbo.QueueItems", "Progress");
            DropColumn("dbo.QueueItems", "DueDate");
            DropColumn("dbo.QueueItems", "DeferDate");
            
            // The procedure dropped by Up is rebuilt from its original creation script.
            CreateStoredProcedure(
                "dbo.spGetNextQueueItem",
                p => new
                    {
                        queueDefinitionId = p.Guid(),
                        currentDate = p.DateTimeOffset(precision: 7),
                        transactionNumber = p.Long(),
                    },
                body: TSql.GetSqlFromResouce("AddQueuesTables", "Create_GetNextItem_StoredProcedure.sql"));
            
            // A "Create_" script goes through AlterStoredProcedure because the procedure still
            // exists and only its body is reverted.
            AlterStoredProcedure(
                "dbo.spGetNextQueueItemByPriority",
                p => new
                    {
                        queueDefinitionId = p.Guid(),
                        currentDate = p.DateTimeOffset(precision: 7),
                        transactionNumber = p.Long(),
                    },
                body: TSql.GetSqlFromResouce("AddQueuesTables", "Create_GetNextItemByPriority_StoredProcedure.sql"));
            
            AlterStoredProcedure(
                "dbo.spGetProcessingHistory",
                p => new
                    {
                        queueItemId = p.Long(),
                    },
                body: TSql.GetSqlFromResouce("AddQueuesTables", "Create_GetProcessingHistory_StoredProcedure.sql"));
            
            AlterStoredProcedure(
                "dbo.spSetTransactionStatus",
                p => new
                    {
                        priority = p.Int(),
                        statusUpdateDate = p.DateTimeOffset(precision: 7),
                        itemId = p.Long(),
                        processingStatus = p.Int(),
                        transactionNumber = p.Long(),
                    },
                body: TSql.GetSqlFromResouce("AddQueuesTables", "Create_SetProcessingStatus_StoredProcedure.sql"));
        }
    }
}
