/*
 * Adds HasDueDate and Reference to QueueItems, backfills HasDueDate from DueDate, and rebuilds the
 * queue-item indexes around the new columns, dropping each index by name before recreating it.
 * Indexes are built through raw SQL because the CreateIndex helper takes only column names and
 * cannot express DESC keys or INCLUDE columns. Down first rebuilds every index without the new
 * columns and only then drops them, because SQL Server will not drop a column that an index still
 * uses.
 */
using System;
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Update_Queues_AddReferenceAndBetterIndexes : DbMigration
    {
        public override void Up()
        {
            // The false default lets this non-nullable column be added to a table that already has
            // rows. The UPDATE below then sets the real values.
            AddColumn("dbo.QueueItems", "HasDueDate", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("dbo.QueueItems", "Reference", c => c.String(maxLength: 64));

            // Rows with a NULL DueDate keep 0 and all other rows get 1; for example, an item due
            // tomorrow gets 1. The backfill runs before the index is built, so the index starts
            // with correct values.
            Sql(@"UPDATE QueueItems SET HasDueDate = CASE WHEN (DueDate is null) THEN 0 ELSE 1 END FROM QueueItems");
            
            DropIndex("dbo.QueueItems", "IX_QueueItems_GetNextItem");

            // HasDueDate DESC places items that have a due date ahead of those without one within
            // each queue and status. The INCLUDE columns RobotId and StartProcessing are stored in
            // the index leaf, so reading them needs no lookup into the table.
            Sql(@"CREATE NONCLUSTERED INDEX [IX_QueueItems_GetNextItem] ON [dbo].[QueueItems]
            (
	            [QueueDefinitionId] ASC,
	            [Status] ASC,
	            [HasDueDate] DESC,
	            [Priority] ASC,
	            [DueDate] ASC,
	            [Id] ASC,
	            [DeferDate] ASC
            )
            INCLUDE ([RobotId],
	            [StartProcessing])");

            // Down recreates these three single-column indexes with CreateIndex, which gives them
            // the same IX_ names.
            DropIndex("dbo.QueueItems", "IX_RobotId");
            DropIndex("dbo.QueueItems", "IX_QueueDefinitionId");
            DropIndex("dbo.QueueItems", "IX_ProcessingExceptionId");

            DropIndex("dbo.QueueItems", "IX_OData_EndProcessing");

            // Reference is added to the OData key after ProcessingExceptionType; the
            // StartProcessing and Unsorted indexes below get the same change.
            Sql(@"CREATE NONCLUSTERED INDEX [IX_OData_EndProcessing] ON [dbo].[QueueItems]
                (
	                [EndProcessing] ASC,
	                [OrganizationUnitId] ASC,
	                [TenantId] ASC,
	                [QueueDefinitionId] ASC,
	                [Status] ASC,
	                [ReviewStatus] ASC,
	                [ProcessingExceptionType] ASC,
	                [Reference] ASC,
	                [Priority] ASC,
	                [RobotId] ASC,
	                [ProcessingExceptionId] ASC
                )");

            DropIndex("dbo.QueueItems", "IX_OData_StartProcessing");

            Sql(@"CREATE NONCLUSTERED INDEX [IX_OData_StartProcessing] ON [dbo].[QueueItems]
                (
	                [StartProcessing] ASC,
	                [OrganizationUnitId] ASC,
	                [TenantId] ASC,
	                [QueueDefinitionId] ASC,
	                [Status] ASC,
	                [ReviewStatus] ASC,
	                [ProcessingExceptionType] ASC,
	                [Reference] ASC,
	                [Priority] ASC,
	                [RobotId] ASC,
	                [ProcessingExceptionId] ASC
                )");

            DropIndex("dbo.QueueItems", "IX_OData_Unsorted");

            // Id now leads in descending order, so a scan returns higher ids first; Down puts it
            // back to ascending.
            Sql(@"CREATE NONCLUSTERED INDEX [IX_OData_Unsorted] ON [dbo].[QueueItems]
                (
	                [Id] DESC,
	                [OrganizationUnitId] ASC,
	                [TenantId] ASC,
	                [QueueDefinitionId] ASC,
	                [Status] ASC,
	                [ReviewStatus] ASC,
	                [ProcessingExceptionType] ASC,
	                [Reference] ASC,
	                [Priority] ASC,
	                [RobotId] ASC,
	                [ProcessingExceptionId] ASC
                )");
        }
        
        public override void Down()
        {
            // These definitions match the ones Up replaced and omit Reference, which lets that
            // column be dropped at the end.
            DropIndex("dbo.QueueItems", "IX_OData_EndProcessing");

            Sql(@"CREATE NONCLUSTERED INDEX [IX_OData_EndProcessing] ON [dbo].[QueueItems]
                (
	                [EndProcessing] ASC,
	                [OrganizationUnitId] ASC,
	                [TenantId] ASC,
	                [QueueDefinitionId] ASC,
	                [Status] ASC,
	                [ReviewStatus] ASC,
	                [ProcessingExceptionType] ASC,
	                [Priority] ASC,
	                [RobotId] ASC,
	                [ProcessingExceptionId] ASC
                )");

            DropIndex("dbo.QueueItems", "IX_OData_StartProcessing");

            Sql(@"CREATE NONCLUSTERED INDEX [IX_OData_StartProcessing] ON [dbo].[QueueItems]
                (
	                [StartProcessing] ASC,
	                [OrganizationUnitId] ASC,
	                [TenantId] ASC,
	                [QueueDefinitionId] ASC,
	                [Status] ASC,
	                [ReviewStatus] ASC,
	                [ProcessingExceptionType] ASC,
	                [Priority] ASC,
	                [RobotId] ASC,
	                [ProcessingExceptionId] ASC
                )");

            DropIndex("dbo.QueueItems", "IX_OData_Unsorted");

            Sql(@"CREATE NONCLUSTERED INDEX [IX_OData_Unsorted] ON [dbo].[QueueItems]
                (
	                [Id] ASC,
	                [OrganizationUnitId] ASC,
	                [TenantId] ASC,
	                [QueueDefinitionId] ASC,
	                [Status] ASC,
	                [ReviewStatus] ASC,
	                [ProcessingExceptionType] ASC,
	                [Priority] ASC,
	                [RobotId] ASC,
	                [ProcessingExceptionId] ASC
                )");

            DropIndex("dbo.QueueItems", "IX_QueueItems_GetNextItem");

            // This restores the key that Update_Queues_AddColumnsToGetNextItemIndex creates, with
            // no HasDueDate and no INCLUDE list.
            Sql(@"CREATE NONCLUSTERED INDEX [IX_QueueItems_GetNextItem] ON [dbo].[QueueItems]
            (
	            [QueueDefinitionId] ASC,
	            [Status] ASC,
	            [Priority] ASC,
	            [DueDate] ASC,
	            [Id] ASC,
	            [DeferDate] ASC
            )");

            // HasDueDate can be dropped only now, because IX_QueueItems_GetNextItem no longer
            // references it.
            DropColumn("dbo.QueueItems", "HasDueDate");
            CreateIndex("dbo.QueueItems", "QueueDefinitionId");
            CreateIndex("dbo.QueueItems", "RobotId");
            CreateIndex("dbo.QueueItems", "ProcessingExceptionId");
            // Reference is dropped last, after all three OData indexes have stopped using it.
            DropColumn("dbo.QueueItems", "Reference");
        }
    }
}
