/*
 * Copies each queue item's processing exception type onto the item row, adds a
 * remaining-transactions count to processing records, and builds four nonclustered QueueItems
 * indexes. Three of those indexes use the new column as a key, and IX_Reports also includes
 * AncestorId. The column is added before the backfill and before the indexes that need it. Down
 * drops all four indexes before it drops the columns.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Update_QueueItems_AddProcessingExceptionType_UpdateIndexes : DbMigration
    {
        public override void Up()
        {
            // Nullable, so items that have no matching exception row keep no type.
            AddColumn("dbo.QueueItems", "ProcessingExceptionType", c => c.Int(nullable: true));

            // Inner join, so only items whose ProcessingExceptionId matches an exception Id are
            // filled; all other items stay null.
            Sql(@"UPDATE QueueItems
                SET QueueItems.ProcessingExceptionType = ProcessingExceptions.Type
                FROM QueueItems
                JOIN ProcessingExceptions ON QueueItems.ProcessingExceptionId = ProcessingExceptions.Id");

            AddColumn("dbo.QueueProcessingRecords", "NumberOfRemainingTransactions", c => c.Int(nullable: false));

            // Raw SQL because CreateIndex cannot add INCLUDE columns; AncestorId is stored in the
            // index leaf rows without being part of the key.
            Sql(@"CREATE NONCLUSTERED INDEX [IX_Reports] ON [dbo].[QueueItems]
                (
	                [QueueDefinitionId] ASC,
	                [StartProcessing] ASC,
	                [Status] ASC,
	                [EndProcessing] ASC,
	                [ProcessingExceptionType] ASC
                )
                INCLUDE ( [AncestorId]) ");

            // This index and the two that follow share the leading OrganizationUnitId and
            // QueueDefinitionId keys and differ in the third key: Id, StartProcessing or
            // EndProcessing.
            Sql(@"CREATE NONCLUSTERED INDEX [IX_OData_Unsorted] ON [dbo].[QueueItems]
                (
	                [OrganizationUnitId] ASC,
	                [QueueDefinitionId] ASC,
	                [Id] ASC,
	                [Status] ASC,
	                [ReviewStatus] ASC,
	                [ProcessingExceptionType] ASC,
	                [Priority] ASC,
	                [RobotId] ASC,
	                [TenantId] ASC
                );");

            Sql(@"CREATE NONCLUSTERED INDEX [IX_OData_StartProcessing] ON [dbo].[QueueItems]
                (
	                [OrganizationUnitId] ASC,
	                [QueueDefinitionId] ASC,
	                [StartProcessing] ASC,
	                [Status] ASC,
	                [ReviewStatus] ASC,
	                [ProcessingExceptionType] ASC,
	                [Priority] ASC,
	                [RobotId] ASC);");

            Sql(@"CREATE NONCLUSTERED INDEX [IX_OData_EndProcessing] ON [dbo].[QueueItems]
                (
	                [OrganizationUnitId] ASC,
	                [QueueDefinitionId] ASC,
	                [EndProcessing] ASC,
	                [Status] ASC,
	                [ReviewStatus] ASC,
	                [ProcessingExceptionType] ASC,
	                [Priority] ASC,
	                [RobotId] ASC
                );");
        }
        
        public override void Down()
        {
            // The indexes are dropped first because SQL Server will not drop
            // ProcessingExceptionType while an index uses it.
            DropIndex("dbo.QueueItems", "IX_OData_StartProcessing");
            DropIndex("dbo.QueueItems", "IX_OData_EndProcessing");
            DropIndex("dbo.QueueItems", "IX_OData_Unsorted");
            DropIndex("dbo.QueueItems", "IX_Reports");
            DropColumn("dbo.QueueProcessingRecords", "NumberOfRemainingTransactions");
            DropColumn("dbo.QueueItems", "ProcessingExceptionType");
        }
    }
}
