namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Update_QueuesOptimisticConcurrencyAndReportsFix : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Update_QueuesOptimisticConcurrencyAndReportsFix));

        string IMigrationMetadata.Id
        {
            get { return "201704051238427_Update_QueuesOptimisticConcurrencyAndReportsFix"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            AddColumn("dbo.QueueItems", "RowVersion", c => c.Binary(nullable: false, fixedLength: true, timestamp: true, storeType: "rowversion"));
            Sql(TSql.GetSqlFromResouce("QueuesReportsIgnoreDeletedQueues", "Alter_GetQueueProcessingRecordsStatistics_Function.sql"));
            DropStoredProcedure("dbo.spSetTransactionStatus");
            DropStoredProcedure("dbo.spGetNextQueueItemByPriority");
        }
        
        public override void Down()
        {
            CreateStoredProcedure(
                "dbo.spGetNextQueueItemByPriority",
                p => new
                    {
                        QueueDefinitionId = p.Guid(),
                        UtcNow = p.DateTimeOffset(precision: 7),
                        DeferredUntilTimestamp = p.Long(),
                    },
                TSql.GetSqlFromResouce("UpdateOrganizationUnits", "Alter_GetNextItemByPriority_StoredProcedure.sql"));
            
            CreateStoredProcedure(
                "dbo.spSetTransactionStatus",
                p => new
                    {
                        SetProcessing = p.Int(),
                        SetAbandoned = p.Int(),
                        UtcNow = p.DateTimeOffset(precision: 7),
                        UtcNowRetryThreshold = p.DateTimeOffset(precision: 7),
                        RetryThreshold = p.Long(),
                        Success = p.Int(),
                        SetPending = p.Long(),
                        PostponedUntil = p.DateTimeOffset(precision: 7),
                        UtcNowDeferredThreshold = p.DateTimeOffset(precision: 7),
                        Ids = p.String(),
                    },
                TSql.GetSqlFromResouce("AddQueueItemsOutput", "Alter_SetProcessingStatus_StoredProcedure.sql"));

            Sql(TSql.GetSqlFromResouce("OptimizeQueuesStatistics", "Alter_GetQueueProcessingRecordsStatistics_Function.sql"));

            DropColumn("dbo.QueueItems", "RowVersion");
        }
    }
}
