/*
 * Reshapes the QueueProcessingRecords schema and adds two tables that copy its column layout. Up
 * drops the single-column QueueDefinitionId index and creates QueueProcessingRecordsOld and
 * QueueProcessingRecordsStaging, each with tenant and organization-unit filter annotations, a
 * cascading foreign key to QueueDefinitions and a composite index. It then removes the main
 * table's soft-delete filter annotation, gives it the same composite index and drops seven audit
 * and deletion columns. Down undoes these steps in roughly reverse order, and the designer half of
 * this partial class supplies the migration Id and the stored Target model that go with these
 * operations.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    
    public partial class Update_QueueProcessingRecords_Schema : DbMigration
    {
        /// <summary>
        /// Each step here has a matching inverse in Down, so adding or changing a step means
        /// updating Down in step with it.
        /// </summary>
        public override void Up()
        {
            // The single-column index is replaced by the composite index created further down,
            // whose last column is QueueDefinitionId; Down recreates this index as its final step.
            DropIndex("dbo.QueueProcessingRecords", new[] { "QueueDefinitionId" });
            // The column names and types are the same as the main table's full column list in the
            // AlterTableAnnotations call below, and only the tenant and organization-unit filters
            // are attached, with no soft-delete filter. With cascadeDelete set, deleting a
            // QueueDefinitions row also deletes its rows here.
            CreateTable(
                "dbo.QueueProcessingRecordsOld",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Long(nullable: false),
                        ProcessingTime = c.DateTime(nullable: false),
                        ReportType = c.Int(nullable: false),
                        StartTransactions = c.Int(nullable: false),
                        ManualTransactions = c.Int(nullable: false),
                        ManualTransactionsLessThresold = c.Int(nullable: false),
                        TransactionsDeleted = c.Int(nullable: false),
                        AverageBusinessPredictedTime = c.Decimal(nullable: false, precision: 18, scale: 2),
                        AverageBusinessProcessingTime = c.Decimal(nullable: false, precision: 18, scale: 2),
                        AverageProcessingTime = c.Decimal(nullable: false, precision: 18, scale: 2),
                        JobExecutionTasks = c.Int(nullable: false),
                        QueueDefinitionId = c.Long(nullable: false),
                        _JobExecutionTasksDetails = c.Int(nullable: false),
                        OrganizationUnitId = c.Int(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiQueueProcessingRecordOld_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiQueueProcessingRecordOld_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.QueueDefinitions", t => t.QueueDefinitionId, cascadeDelete: true)
                .Index(t => new { t.ReportType, t.ProcessingTime, t.QueueDefinitionId });
            
            // Matches the Old table in every column, key, foreign key and index; it differs only
            // in its table name and in the entity name inside its two filter annotation keys.
            CreateTable(
                "dbo.QueueProcessingRecordsStaging",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Long(nullable: false),
                        ProcessingTime = c.DateTime(nullable: false),
                        ReportType = c.Int(nullable: false),
                        StartTransactions = c.Int(nullable: false),
                        ManualTransactions = c.Int(nullable: false),
                        ManualTransactionsLessThresold = c.Int(nullable: false),
                        TransactionsDeleted = c.Int(nullable: false),
                        AverageBusinessPredictedTime = c.Decimal(nullable: false, precision: 18, scale: 2),
                        AverageBusinessProcessingTime = c.Decimal(nullable: false, precision: 18, scale: 2),
                        AverageProcessingTime = c.Decimal(nullable: false, precision: 18, scale: 2),
                        JobExecutionTasks = c.Int(nullable: false),
                        QueueDefinitionId = c.Long(nullable: false),
                        _JobExecutionTasksDetails = c.Int(nullable: false),
                        OrganizationUnitId = c.Int(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiQueueProcessingRecordStaging_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiQueueProcessingRecordStaging_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.QueueDefinitions", t => t.QueueDefinitionId, cascadeDelete: true)
                .Index(t => new { t.ReportType, t.ProcessingTime, t.QueueDefinitionId });

            // No column changes here; the full column list describes the table, and only the
            // annotation changes. An oldValue with a null newValue removes the soft-delete filter
            // annotation, matching the IsDeleted column dropped a few lines below.
            AlterTableAnnotations(
                "dbo.QueueProcessingRecords",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Long(nullable: false),
                        ProcessingTime = c.DateTime(nullable: false),
                        ReportType = c.Int(nullable: false),
                        StartTransactions = c.Int(nullable: false),
                        ManualTransactions = c.Int(nullable: false),
                        ManualTransactionsLessThresold = c.Int(nullable: false),
                        TransactionsDeleted = c.Int(nullable: false),
                        AverageBusinessPredictedTime = c.Decimal(nullable: false, precision: 18, scale: 2),
                        AverageBusinessProcessingTime = c.Decimal(nullable: false, precision: 18, scale: 2),
                        AverageProcessingTime = c.Decimal(nullable: false, precision: 18, scale: 2),
                        JobExecutionTasks = c.Int(nullable: false),
                        QueueDefinitionId = c.Long(nullable: false),
                        _JobExecutionTasksDetails = c.Int(nullable: false),
                        OrganizationUnitId = c.Int(nullable: false),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiQueueProcessingRecord_SoftDelete",
                        new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null)
                    },
                });
            
            // The same three-column index, in the same column order, as the one on the Old and
            // Staging tables; queries that filter on ReportType alone or on ReportType plus
            // ProcessingTime can use its leading columns.
            CreateIndex("dbo.QueueProcessingRecords", new[] { "ReportType", "ProcessingTime", "QueueDefinitionId" });
            // These seven drops discard all stored audit and deletion values, and Down adds the
            // columns back without restoring any of those values.
            DropColumn("dbo.QueueProcessingRecords", "IsDeleted");
            DropColumn("dbo.QueueProcessingRecords", "DeleterUserId");
            DropColumn("dbo.QueueProcessingRecords", "DeletionTime");
            DropColumn("dbo.QueueProcessingRecords", "LastModificationTime");
            DropColumn("dbo.QueueProcessingRecords", "LastModifierUserId");
            DropColumn("dbo.QueueProcessingRecords", "CreationTime");
            DropColumn("dbo.QueueProcessingRecords", "CreatorUserId");
        }
        
        /// <summary>
        /// Runs in roughly the reverse order of Up: columns are re-added first, then the new
        /// tables' foreign keys and the composite indexes are dropped, the annotation is restored,
        /// the two tables are dropped and the original index is recreated last.
        /// </summary>
        public override void Down()
        {
            // The user-id columns and the modification and deletion times come back nullable,
            // while CreationTime and IsDeleted come back as non-nullable columns, so existing rows
            // get no real values for them.
            AddColumn("dbo.QueueProcessingRecords", "CreatorUserId", c => c.Long());
            AddColumn("dbo.QueueProcessingRecords", "CreationTime", c => c.DateTime(nullable: false));
            AddColumn("dbo.QueueProcessingRecords", "LastModifierUserId", c => c.Long());
            AddColumn("dbo.QueueProcessingRecords", "LastModificationTime", c => c.DateTime());
            AddColumn("dbo.QueueProcessingRecords", "DeletionTime", c => c.DateTime());
            AddColumn("dbo.QueueProcessingRecords", "DeleterUserId", c => c.Long());
            AddColumn("dbo.QueueProcessingRecords", "IsDeleted", c => c.Boolean(nullable: false));
            // The foreign keys go before their tables so that DropTable below is not blocked by
            // constraints that still reference QueueDefinitions.
            DropForeignKey("dbo.QueueProcessingRecordsStaging", "QueueDefinitionId", "dbo.QueueDefinitions");
            DropForeignKey("dbo.QueueProcessingRecordsOld", "QueueDefinitionId", "dbo.QueueDefinitions");
            DropIndex("dbo.QueueProcessingRecordsStaging", new[] { "ReportType", "ProcessingTime", "QueueDefinitionId" });
            DropIndex("dbo.QueueProcessingRecordsOld", new[] { "ReportType", "ProcessingTime", "QueueDefinitionId" });
            // The main table's composite index must go here, because Down later recreates only the
            // original single-column QueueDefinitionId index.
            DropIndex("dbo.QueueProcessingRecords", new[] { "ReportType", "ProcessingTime", "QueueDefinitionId" });
            // Here the values are swapped compared with Up: a null oldValue and a set newValue
            // restore the soft-delete filter annotation, which pairs with the IsDeleted column
            // re-added above.
            AlterTableAnnotations(
                "dbo.QueueProcessingRecords",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Long(nullable: false),
                        ProcessingTime = c.DateTime(nullable: false),
                        ReportType = c.Int(nullable: false),
                        StartTransactions = c.Int(nullable: false),
                        ManualTransactions = c.Int(nullable: false),
                        ManualTransactionsLessThresold = c.Int(nullable: false),
                        TransactionsDeleted = c.Int(nullable: false),
                        AverageBusinessPredictedTime = c.Decimal(nullable: false, precision: 18, scale: 2),
                        AverageBusinessProcessingTime = c.Decimal(nullable: false, precision: 18, scale: 2),
                        AverageProcessingTime = c.Decimal(nullable: false, precision: 18, scale: 2),
                        JobExecutionTasks = c.Int(nullable: false),
                        QueueDefinitionId = c.Long(nullable: false),
                        _JobExecutionTasksDetails = c.Int(nullable: false),
                        OrganizationUnitId = c.Int(nullable: false),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiQueueProcessingRecord_SoftDelete",
                        new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            // The removedAnnotations list names exactly the two filter keys that CreateTable
            // attached in Up, so the model annotations are removed together with the table.
            DropTable("dbo.QueueProcessingRecordsStaging",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiQueueProcessingRecordStaging_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiQueueProcessingRecordStaging_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // Mirrors the Staging drop for the Old table, again listing only the two filter keys
            // that Up added to it.
            DropTable("dbo.QueueProcessingRecordsOld",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiQueueProcessingRecordOld_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiQueueProcessingRecordOld_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // Brings back the index dropped at the very start of Up, which returns the table to
            // the indexing it had before this migration.
            CreateIndex("dbo.QueueProcessingRecords", "QueueDefinitionId");
        }
    }
}
