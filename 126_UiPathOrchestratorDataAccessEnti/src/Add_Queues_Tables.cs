/*
 * Adds queue storage to the database as an Entity Framework 6 migration: three tables for queue
 * definitions, their items and their processing records, plus six stored procedures that run
 * against them. Up creates the definitions table first because the other two tables hold foreign
 * keys to it, and then registers the procedures. Down reverses the work, dropping the procedures
 * and then the tables in the opposite order of creation. The designer half of this partial class
 * supplies the migration id and the target model that Entity Framework uses to order and check
 * this step.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations {
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;

    public partial class Add_Queues_Tables : DbMigration
    {
        /// <summary>
        /// Builds the queue schema in dependency order and then attaches the procedures, two of
        /// which have their SQL inline and four of which load it from embedded resources.
        /// </summary>
        public override void Up()
        {
            // The annotations register tenant and soft-delete filter definitions for this table,
            // which match its TenantId and IsDeleted, DeleterUserId and DeletionTime columns; Name
            // is required and capped at 50 characters.
            CreateTable(
                "dbo.QueueDefinitions",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 50),
                        Description = c.String(maxLength: 250),
                        MaximumItemProcessingAttempts = c.Int(nullable: false),
                        CalculateStatistics = c.Boolean(nullable: false),
                        SecureDataChanges = c.Boolean(nullable: false),
                        RequiresUniqueReference = c.Boolean(nullable: false),
                        TenantId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleterUserId = c.Long(),
                        DeletionTime = c.DateTime(),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserId = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiQueueDefinition_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiQueueDefinition_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id);

            // Each item belongs to one queue definition, and cascadeDelete removes its items when
            // a definition row is deleted. The robot and exception keys are nullable and have no
            // cascade, and the referenced Robots and ProcessingExceptions tables must already
            // exist for these constraints to be created. There is no IsDeleted column or
            // soft-delete filter here, so items are removed physically, as spDeleteArchievedItems
            // does. Each foreign key column gets its own index.
            CreateTable(
                "dbo.QueueItems",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Priority = c.Int(nullable: false),
                        QueueDefinitionId = c.Long(nullable: false),
                        Key = c.Guid(nullable: false),
                        Status = c.Int(nullable: false),
                        ReviewStatus = c.Int(nullable: false),
                        RobotId = c.Long(),
                        ProcessingExceptionId = c.Long(),
                        StartProcessing = c.DateTimeOffset(precision: 7),
                        EndProcessing = c.DateTimeOffset(precision: 7),
                        RetryNumber = c.Int(nullable: false),
                        Reference = c.Long(),
                        ProcessingAttempt = c.Int(nullable: false),
                        SpecificData = c.String(),
                        OutputData = c.String(),
                        TenantId = c.Int(nullable: false),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserId = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiQueueItem_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.QueueDefinitions", t => t.QueueDefinitionId, cascadeDelete: true)
                .ForeignKey("dbo.ProcessingExceptions", t => t.ProcessingExceptionId)
                .ForeignKey("dbo.Robots", t => t.RobotId)
                .Index(t => t.QueueDefinitionId)
                .Index(t => t.RobotId)
                .Index(t => t.ProcessingExceptionId);
            
            // Holds per-definition counters with a TransactionTime and a TypeOfRecord; like items,
            // these rows are removed by cascade with their definition, and the table has the same
            // tenant and soft-delete filters as definitions.
            CreateTable(
                "dbo.QueueProcessingRecords",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        QueueDefinitionId = c.Long(nullable: false),
                        TransactionTime = c.DateTimeOffset(nullable: false, precision: 7),
                        ItemsOnInput = c.Int(nullable: false),
                        ItemsToProcess = c.Int(nullable: false),
                        ItemsToRetry = c.Int(nullable: false),
                        ItemsToEnqueue = c.Int(nullable: false),
                        SuccessfulItems = c.Int(nullable: false),
                        ApplicationExceptions = c.Int(nullable: false),
                        BusinessExceptions = c.Int(nullable: false),
                        TypeOfRecord = c.Int(nullable: false),
                        TenantId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleterUserId = c.Long(),
                        DeletionTime = c.DateTime(),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserId = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiQueueProcessingRecord_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiQueueProcessingRecord_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.QueueDefinitions", t => t.QueueDefinitionId, cascadeDelete: true)
                .Index(t => t.QueueDefinitionId);
            
            // The body comes from an embedded SQL resource, so changing its logic means editing
            // that resource while keeping these three parameter names and types in step with it.
            CreateStoredProcedure("dbo.spGetNextQueueItem", p => new
                {
                    Key = p.Guid(),
                    DateTimeNow = p.DateTimeOffset(),
                    QueueDefinitionId = p.Long(),
                },
                TSql.GetSqlFromResouce("AddQueuesTables", "Create_GetNextItem_StoredProcedure.sql"));
            
            // Takes the same parameters as spGetNextQueueItem, so callers can switch between the
            // two by procedure name alone.
            CreateStoredProcedure("dbo.spGetNextQueueItemByPriority", p => new
                {
                    Key = p.Guid(),
                    DateTimeNow = p.DateTimeOffset(),
                    QueueDefinitionId = p.Long(),
                },
                TSql.GetSqlFromResouce("AddQueuesTables", "Create_GetNextItemByPriority_StoredProcedure.sql"));

            // Parameter names here must match those used in the embedded resource SQL, since the
            // procedure header is generated from this anonymous type.
            CreateStoredProcedure("dbo.spSetTransactionStatus", p => new
                {
                    Status = p.Int(),
                    LastModificationTime = p.DateTimeOffset(),
                    Id = p.Long(),
                    ProcessingAttemptNumber = p.Int(),
                    QueueDefinitionId = p.Long(),
                },
                TSql.GetSqlFromResouce("AddQueuesTables", "Create_SetProcessingStatus_StoredProcedure.sql"));

            // Takes a single Id; its query is loaded from the embedded resource.
            CreateStoredProcedure("dbo.spGetProcessingHistory", p => new
                {
                    Id = p.Long(),
                },
                TSql.GetSqlFromResouce("AddQueuesTables", "Create_GetProcessingHistory_StoredProcedure.sql"));
            
            // Moves items stuck in Status 1 to Status 4 once DATEDIFF counts more minute
            // boundaries than InProgressMaxTime. With InProgressMaxTime 30, an item started 31
            // minutes ago is updated and one started 30 minutes ago is not; rows with a null
            // StartProcessing yield a null difference and are left untouched.
            CreateStoredProcedure("dbo.spUpdateUncompletedItems",
                p => new
                     {
                         InProgressMaxTime = p.Int()
                     },
                @"UPDATE [dbo].[QueueItems]
	                    SET Status = 4
	                    WHERE Status = 1 AND DATEDIFF(minute, StartProcessing, SYSDATETIMEOFFSET()) > @InProgressMaxTime");

            // Deletes one definition's items ended on or before MaxDate, skipping Status 0, Status
            // 1 and ReviewStatus 1. An item with a null EndProcessing fails the date test and is
            // never deleted by this procedure.
            CreateStoredProcedure(
                "dbo.spDeleteArchievedItems",
                p =>
                new { MaxDate = p.DateTime(), QueueDefinitionId = p.Long() },
                @"BEGIN
	                    DELETE FROM QueueItems 
	                    WHERE QueueDefinitionId = @QueueDefinitionId AND EndProcessing <= @MaxDate AND Status <> 0 AND Status <> 1 AND ReviewStatus <> 1;
                    END");
        }
        
        /// <summary>
        /// Undoes Up in reverse, so the procedures go first and the tables follow.
        /// </summary>
        public override void Down()
        {
            DropStoredProcedure("dbo.spDeleteArchievedItems");
            DropStoredProcedure("dbo.spUpdateUncompletedItems");
            DropStoredProcedure("dbo.spGetProcessingHistory");
            DropStoredProcedure("dbo.spSetTransactionStatus");
            DropStoredProcedure("dbo.spGetNextQueueItemByPriority");
            DropStoredProcedure("dbo.spGetNextQueueItem");
            // Both child tables are dropped before QueueDefinitions, because SQL Server refuses to
            // drop a table that a foreign key still references.
            DropTable("dbo.QueueProcessingRecords");
            DropTable("dbo.QueueItems");
            DropTable("dbo.QueueDefinitions");
        }
    }
}
