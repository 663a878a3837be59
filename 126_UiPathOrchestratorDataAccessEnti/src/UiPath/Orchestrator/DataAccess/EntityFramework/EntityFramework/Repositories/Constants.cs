/*
 * Stored procedure names, qualified with the dbo schema, for fetching queue items, setting
 * transaction status, reading processing history, updating and deleting items, and aggregating or
 * cleaning statistics records. They are const, so each value is compiled into the assemblies that
 * use it, and a change takes effect only after those assemblies are rebuilt.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    public static class Constants
    {
        public const string GetNextItemProcedureName = "dbo.spGetNextQueueItem";
        public const string GetNextItemByPriorityProcedureName = "dbo.spGetNextQueueItemByPriority";
        public const string CalculateMinuteAggregatedRecordsProcedureName = "dbo.spCalculateMinuteAggregatedRecords";
        public const string CalculateHourAggregatedRecordsProcedureName = "dbo.spCalculateHourAggregatedRecords";
        public const string CleanDeprecatedMinuteRecordsProcedureName = "dbo.spCleanDeprecatedMinuteRecords";
        public const string SetTransactionStatusProcedureName = "dbo.spSetTransactionStatus";
        public const string GetProcessingHistoryProcedureName = "dbo.spGetProcessingHistory";
        public const string UpdateUncompletedItemsProcedureName = "dbo.spUpdateUncompletedItems";
        public const string DeleteArchievedItemsProcedureName = "dbo.spDeleteArchievedItems";
        public const string RecalculateQueueProcessingRecordsStatisticsProcedureName = "dbo.spRecalculateQueueProcessingRecordsStatistics";
    }
}
