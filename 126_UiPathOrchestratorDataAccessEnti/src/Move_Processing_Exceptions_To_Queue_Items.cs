/*
 * Folds dbo.ProcessingExceptions into dbo.QueueItems. Up adds flattened exception columns, copies
 * each linked exception into its queue item, and then drops the link column and the table. Down
 * rebuilds the table, creating one row for each queue item whose ProcessingExceptionType is set,
 * and relinks those rows through a temporary QueueItemId column. Both directions rebuild the three
 * IX_OData indexes, because ProcessingExceptionId has to leave them before it is dropped and
 * rejoin them after it returns.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public partial class Move_Processing_Exceptions_To_Queue_Items : DbMigration
    {
        /// <summary>
        /// The foreign key goes first so the table can be dropped later, and the indexes lose
        /// ProcessingExceptionId before that column is dropped, since SQL Server refuses to drop a
        /// column an index still uses.
        /// </summary>
        public override void Up()
        {
            DropForeignKey("dbo.QueueItems", "ProcessingExceptionId", "dbo.ProcessingExceptions");
            // The new columns are nullable so existing rows stay valid until the copy step fills
            // them.
            AddColumn("dbo.QueueItems", "ProcessingExceptionReason", c => c.String());
            AddColumn("dbo.QueueItems", "ProcessingExceptionDetails", c => c.String());
            AddColumn("dbo.QueueItems", "ProcessingExceptionAssociatedImageFilePath", c => c.String());
            AddColumn("dbo.QueueItems", "ProcessingExceptionCreationTime", c => c.DateTime());

            // WITH DROP_EXISTING replaces the existing index of this name in one statement, here
            // with the same keys minus ProcessingExceptionId; the index must already exist.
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
	                [RobotId] ASC
                )  WITH DROP_EXISTING");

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
	                [RobotId] ASC
                ) WITH DROP_EXISTING");

            // After this third rebuild, no IX_OData index refers to ProcessingExceptionId.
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
	                [RobotId] ASC
                ) WITH DROP_EXISTING");

            // The inner join only touches queue items whose ProcessingExceptionId matches an
            // exception row. For example, an item pointing at exception 7 receives that row's
            // reason, details, image path and creation time, while unlinked items keep null. This
            // copy must run before the column and table are dropped.
            Sql(@"UPDATE dbo.QueueItems
                SET ProcessingExceptionReason = Reason,
                    ProcessingExceptionDetails = Details,
                    ProcessingExceptionAssociatedImageFilePath = AssociatedImageFilePath,
                    ProcessingExceptionCreationTime = ProcessingExceptions.CreationTime
                FROM dbo.QueueItems
                JOIN dbo.ProcessingExceptions ON ProcessingExceptionId = ProcessingExceptions.Id");

            // The foreign key's own index is dropped before its column, and the table is dropped
            // only after both are gone.
            DropIndex("dbo.QueueItems", new[] { "ProcessingExceptionId" });
            DropColumn("dbo.QueueItems", "ProcessingExceptionId");
            // The removed annotations are the tenant and organization unit filter definitions that
            // belonged to the dropped table.
            DropTable("dbo.ProcessingExceptions",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiProcessingException_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiProcessingException_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
        
        /// <summary>
        /// The data copy must come before the flattened columns are dropped, and the indexes are
        /// rebuilt last so they can include the restored column.
        /// </summary>
        public override void Down()
        {
            // QueueItemId is a temporary column that matches each inserted row back to its source
            // queue item, and it is dropped once the links are written.
            CreateTable(
                "dbo.ProcessingExceptions",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Int(nullable: false),
                        OrganizationUnitId = c.Long(nullable: false),
                        Reason = c.String(),
                        Details = c.String(),
                        Type = c.Int(nullable: false),
                        AssociatedImageFilePath = c.String(),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserId = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                        QueueItemId = c.Long(),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiProcessingException_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiProcessingException_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id);

            AddColumn("dbo.QueueItems", "ProcessingExceptionId", c => c.Long());

            // Type takes the item's ProcessingExceptionType, while tenant, organization unit and
            // the audit fields come from the queue item itself.
            Sql(@"INSERT INTO dbo.ProcessingExceptions (Reason, Details, AssociatedImageFilePath, Type, TenantId, LastModificationTime, LastModifierUserId, CreationTime, CreatorUserId, QueueItemId, OrganizationUnitId)
                SELECT ProcessingExceptionReason, ProcessingExceptionDetails, ProcessingExceptionAssociatedImageFilePath, ProcessingExceptionType, TenantId, LastModificationTime, LastModifierUserId, ProcessingExceptionCreationTime, CreatorUserId, Id, OrganizationUnitId
                FROM dbo.QueueItems
                WHERE ProcessingExceptionType IS NOT NULL");

            // Gives each queue item the identity Id generated for its new row; for example, item
            // 42 whose row got Id 3 ends with ProcessingExceptionId 3.
            Sql(@"UPDATE dbo.QueueItems
                SET ProcessingExceptionId = ProcessingExceptions.Id
                FROM dbo.QueueItems
                JOIN dbo.ProcessingExceptions ON QueueItems.Id = QueueItemId");

            // The index and foreign key are added only after the link values are written.
            DropColumn("dbo.ProcessingExceptions", "QueueItemId");
            CreateIndex("dbo.QueueItems", "ProcessingExceptionId");
            AddForeignKey("dbo.QueueItems", "ProcessingExceptionId", "dbo.ProcessingExceptions", "Id");

            DropColumn("dbo.QueueItems", "ProcessingExceptionCreationTime");
            DropColumn("dbo.QueueItems", "ProcessingExceptionAssociatedImageFilePath");
            DropColumn("dbo.QueueItems", "ProcessingExceptionDetails");
            DropColumn("dbo.QueueItems", "ProcessingExceptionReason");

            // Appends ProcessingExceptionId as the last key column of each index again.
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
                ) WITH DROP_EXISTING");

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
                )  WITH DROP_EXISTING");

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
                )  WITH DROP_EXISTING");
        }
    }
}
