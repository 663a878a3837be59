/*
 * Replaces the queue statistics function and stored procedure with versions from the
 * OptimizeQueuesStatistics scripts, then runs a seed script; Down rebuilds both from the
 * AddQueuesStatistics scripts instead.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using Clauses;

    public sealed partial class Update_OptimizeQueuesStatistics : DbMigration
    {
        public override void Up()
        {
            // The procedure is dropped first because CreateStoredProcedure emits CREATE PROCEDURE,
            // which fails if the name already exists.
            DropStoredProcedure("dbo.spRecalculateQueueProcessingRecordsStatistics");

            Sql(TSql.GetSqlFromResouce("OptimizeQueuesStatistics", "Alter_GetQueueProcessingRecordsStatistics_Function.sql"));

            // Same four parameters as Down's version, so callers keep the signature and only the
            // body changes.
            CreateStoredProcedure(
                "dbo.spRecalculateQueueProcessingRecordsStatistics",
                p => new
                {
                    FromDate = p.DateTime(),
                    ToDate = p.DateTime(),
                    QueueDefinitionId = p.Int(),
                    CronSchedule = p.String(),
                },
                TSql.GetSqlFromResouce("OptimizeQueuesStatistics", "Alter_RecalculateQueueProcessingRecordsStatistics_StoredProcedure.sql"));

            Sql(TSql.GetSqlFromResouce("OptimizeQueuesStatistics", "Seed_AllReports.sql"));
        }

        public override void Down()
        {
            DropStoredProcedure("dbo.spRecalculateQueueProcessingRecordsStatistics");

            // Down runs the function script after the procedure drop and before re-creating the
            // procedure, following the same order as Up.
            Sql(TSql.GetSqlFromResouce("AddQueuesStatistics", "Create_GetQueueProcessingRecordsStatistics_Function.sql"));

            CreateStoredProcedure(
                "dbo.spRecalculateQueueProcessingRecordsStatistics",
                p => new
                {
                    FromDate = p.DateTime(),
                    ToDate = p.DateTime(),
                    QueueDefinitionId = p.Int(),
                    CronSchedule = p.String(),
                },
                TSql.GetSqlFromResouce("AddQueuesStatistics", "Create_RecalculateQueueProcessingRecordsStatistics_StoredProcedure.sql"));
        }
    }
}
