/*
 * Rebuilds queue processing statistics for each database switcher that the tenant manager
 * supplies. The four aggregate inserts (minute, hour, day and all-time buckets per queue
 * definition) fill QueueProcessingRecordsStaging from QueueItems. ALTER TABLE SWITCH then swaps
 * that staging table in as QueueProcessingRecords. The public CalculateStatsAsync takes one
 * reference time. The private overload runs the inserts and the swap in one new unit of work per
 * switcher, and completes it only after every statement succeeds. The SQL texts are built once,
 * when the type is initialized; only the bucket expression, @unit and @start vary. A separate
 * method runs a stored procedure for uncompleted items.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Transactions;
using Abp.Domain.Uow;
using Abp.EntityFramework;
using Abp.Timing;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Queues;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.DataAccess.Common;
using Microsoft.SqlServer.Server;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    public class QueueProcessingRecordsRepository : UiPathRepository<UiQueueProcessingRecord>, IQueueProcessingRecordsRepository
    {
        /// <summary>
        /// Comma-separated integer values of the Failed and Retried statuses, embedded in the SQL
        /// IN lists. Application and business exceptions are both counted from items in either
        /// status and are told apart by ProcessingExceptionType 0 or 1.
        /// </summary>
        private static readonly string FailedOrRetried = $"{(int)QueueItemStatus.Failed}, {(int)QueueItemStatus.Retried}";

        /// <summary>
        /// Supplies the switchers that CalculateStatsAsync iterates.
        /// </summary>
        private readonly ITenantManager _tenantManager;

        /// <summary>
        /// Builds one row per queue definition over all of its items, with no time filter. Unlike
        /// the bucketed rows, it fills the remaining and in-progress counts with real values.
        /// ProcessingTime is the latest StartProcessing, or SYSUTCDATETIME when no item has one.
        /// Averages are in seconds: a span crossing a day boundary uses whole DATEDIFF seconds,
        /// otherwise milliseconds/1000 keep the fraction. So 23:59:59.500 to 00:00:00.250 gives 1,
        /// while 10:00:00.000 to 10:00:02.500 gives 2.5. The inner join drops deleted definitions
        /// and supplies TenantId and OrganizationUnitId.
        /// </summary>
        private static readonly string InsertAllTimeStatsSql = $@"WITH [agg] (
                        ReportType,
                        QueueDefinitionId,
                        ProcessingTime,
                        NumberOfApplicationExceptions,
                        ApplicationExceptionsProcessingTime,
                        NumberOfBusinessExceptions,
                        BusinessExceptionsProcessingTime,
                        NumberOfSuccessfulTransactions,
                        SuccessfulTransactionsProcessingTime, 
                        NumberOfRetriedItems,
                        NumberOfRemainingItems,
                        NumberOfInProgressItems,
                        NumberOfAbandonedTransactions
                    ) AS (
                        SELECT
                            {(int)UnitType.AllTime}
                            ,QueueDefinitionId
                            ,ISNULL(MAX(StartProcessing), SYSUTCDATETIME())
                            ,COUNT(CASE WHEN Status IN ({FailedOrRetried}) AND ProcessingExceptionType = 0 THEN 1 ELSE NULL END) AS NumberOfApplicationExceptions
                            ,AVG(CASE WHEN Status IN ({FailedOrRetried}) AND ProcessingExceptionType = 0 THEN CASE WHEN DATEDIFF(DAY, StartProcessing, EndProcessing) > 0 THEN DATEDIFF(SECOND, StartProcessing, EndProcessing) ELSE (CAST(DATEDIFF(MILLISECOND, StartProcessing, EndProcessing) AS DECIMAL) / 1000) END ELSE NULL END) AS ApplicationExceptionsProcessingTime
                            ,COUNT(CASE WHEN Status IN ({FailedOrRetried}) AND ProcessingExceptionType = 1 THEN 1 ELSE NULL END) AS NumberOfBusinessExceptions
                            ,AVG(CASE WHEN Status IN ({FailedOrRetried}) AND ProcessingExceptionType = 1 THEN CASE WHEN DATEDIFF(DAY, StartProcessing, EndProcessing) > 0 THEN DATEDIFF(SECOND, StartProcessing, EndProcessing) ELSE (CAST(DATEDIFF(MILLISECOND, StartProcessing, EndProcessing) AS DECIMAL) / 1000) END ELSE NULL END) AS BusinessExceptionsProcessingTime
                            ,COUNT(CASE WHEN Status = {(int)QueueItemStatus.Successful} THEN 1 ELSE NULL END) AS NumberOfSuccessfulTransactions
                            ,AVG(CASE WHEN Status = {(int)QueueItemStatus.Successful} then CASE WHEN DATEDIFF(DAY, StartProcessing, EndProcessing) > 0 THEN DATEDIFF(SECOND, StartProcessing, EndProcessing) ELSE (CAST(DATEDIFF(MILLISECOND, StartProcessing, EndProcessing) AS DECIMAL) / 1000) END ELSE NULL END) AS SuccessfulTransactionsProcessingTime
                            ,COUNT(AncestorId) AS NumberOfRetriedItems
                            ,SUM(CASE Status WHEN {(int)QueueItemStatus.New} THEN 1 ELSE 0 END) AS NumberOfRemainingItems
                            ,SUM(CASE Status WHEN {(int)QueueItemStatus.InProgress} THEN 1 ELSE 0 END) AS NumberOfInProgressItems
                            ,SUM(CASE Status WHEN {(int)QueueItemStatus.Abandoned} THEN 1 ELSE 0 END) AS NumberOfAbandonedTransactions
                        FROM QueueItems
                        GROUP BY QueueDefinitionId
                    )
                    INSERT INTO QueueProcessingRecordsStaging (
                        [QueueDefinitionId],
                        [ProcessingTime],
                        [ReportType],
                        [NumberOfApplicationExceptions],
                        [NumberOfBusinessExceptions],
                        [NumberOfSuccessfulTransactions],
                        [NumberOfRetriedItems],
                        [ApplicationExceptionsProcessingTime],
                        [BusinessExceptionsProcessingTime],
                        [SuccessfulTransactionsProcessingTime],
                        [TenantId],
                        [OrganizationUnitId],
                        [NumberOfRemainingTransactions],
                        [NumberOfInProgressTransactions],
                        [NumberOfAbandonedTransactions])
                    SELECT
                        agg.QueueDefinitionId,
                        agg.ProcessingTime,
                        agg.ReportType,
                        ISNULL(agg.NumberOfApplicationExceptions, 0),
                        ISNULL(agg.NumberOfBusinessExceptions, 0),
                        ISNULL(agg.NumberOfSuccessfulTransactions, 0),
                        ISNULL(agg.NumberOfRetriedItems, 0),
                        ISNULL(agg.ApplicationExceptionsProcessingTime, 0),
                        ISNULL(agg.BusinessExceptionsProcessingTime, 0),
                        ISNULL(agg.SuccessfulTransactionsProcessingTime, 0),
                        qd.TenantId,
                        qd.OrganizationUnitId,
                        agg.NumberOfRemainingItems,
                        agg.NumberOfInProgressItems,
                        ISNULL(agg.NumberOfAbandonedTransactions, 0)
                    FROM agg
                    INNER JOIN QueueDefinitions qd ON agg.QueueDefinitionId = qd.Id
                    WHERE qd.IsDeleted = 0;";

        /// <summary>
        /// Minute buckets: counting whole minutes from day zero and adding them back drops seconds,
        /// so an EndProcessing of 10:37:45.300 is grouped under 10:37:00.
        /// </summary>
        private static readonly string InsertMinutelyStatsSql = CreateInsertSql("DATEADD(MINUTE, DATEDIFF(MINUTE, 0, EndProcessing), 0)");

        /// <summary>
        /// Hour buckets: the same pattern cuts 10:37:45 down to 10:00:00.
        /// </summary>
        private static readonly string InsertHourlyStatsSql = CreateInsertSql("DATEADD(HOUR, DATEDIFF(HOUR, 0, EndProcessing), 0)");

        /// <summary>
        /// Day buckets: any time of day becomes that day's midnight.
        /// </summary>
        private static readonly string InsertDailyStatsSql = CreateInsertSql("DATEADD(DAY, DATEDIFF(DAY, 0, EndProcessing), 0)");

        private static string CreateInsertSql(string groupby)
        {
            return $@"WITH [agg] (
                        ReportType,
                        QueueDefinitionId,
                        ProcessingTime,
                        NumberOfApplicationExceptions,
                        ApplicationExceptionsProcessingTime,
                        NumberOfBusinessExceptions,
                        BusinessExceptionsProcessingTime,
                        NumberOfSuccessfulTransactions,
                        SuccessfulTransactionsProcessingTime, 
                        NumberOfRetriedItems,
                        NumberOfRemainingItems,
                        NumberOfInProgressItems,
                        NumberOfAbandonedTransactions
                    ) AS (
                        SELECT
                            @unit
                            ,QueueDefinitionId
                            ,{groupby} AS ProcessingTime
                            ,COUNT(CASE WHEN Status IN ({FailedOrRetried}) AND ProcessingExceptionType = 0 THEN 1 ELSE NULL END) AS NumberOfApplicationExceptions
                            ,AVG(CASE WHEN Status IN ({FailedOrRetried}) AND ProcessingExceptionType = 0 THEN CASE WHEN DATEDIFF(DAY, StartProcessing, EndProcessing) > 0 THEN DATEDIFF(SECOND, StartProcessing, EndProcessing) ELSE (CAST(DATEDIFF(MILLISECOND, StartProcessing, EndProcessing) AS DECIMAL) / 1000) END ELSE NULL END) AS ApplicationExceptionsProcessingTime
                            ,COUNT(CASE WHEN Status IN ({FailedOrRetried}) AND ProcessingExceptionType = 1 THEN 1 ELSE NULL END) AS NumberOfBusinessExceptions
                            ,AVG(CASE WHEN Status IN ({FailedOrRetried}) AND ProcessingExceptionType = 1 THEN CASE WHEN DATEDIFF(DAY, StartProcessing, EndProcessing) > 0 THEN DATEDIFF(SECOND, StartProcessing, EndProcessing) ELSE (CAST(DATEDIFF(MILLISECOND, StartProcessing, EndProcessing) AS DECIMAL) / 1000) END ELSE NULL END) AS BusinessExceptionsProcessingTime
                            ,COUNT(CASE WHEN Status = {(int)QueueItemStatus.Successful} THEN 1 ELSE NULL END) AS NumberOfSuccessfulTransactions
                            ,AVG(CASE WHEN Status = {(int)QueueItemStatus.Successful} THEN CASE WHEN DATEDIFF(DAY, StartProcessing, EndProcessing) > 0 THEN DATEDIFF(SECOND, StartProcessing, EndProcessing) ELSE (CAST(DATEDIFF(MILLISECOND, StartProcessing, EndProcessing) AS DECIMAL) / 1000) END ELSE NULL END) AS SuccessfulTransactionsProcessingTime
                            ,COUNT(AncestorId) AS NumberOfRetriedItems
                            ,-1
                            ,-1
                            ,COUNT(CASE WHEN Status = {(int)QueueItemStatus.Abandoned} THEN 1 ELSE NULL END) AS NumberOfAbandonedTransactions
                        FROM QueueItems
                        WHERE EndProcessing > @start
                        GROUP BY QueueDefinitionId, {groupby})
                    INSERT INTO QueueProcessingRecordsStaging (
                        [QueueDefinitionId],
                        [ProcessingTime],
                        [ReportType],
                        [NumberOfApplicationExceptions],
                        [NumberOfBusinessExceptions],
                        [NumberOfSuccessfulTransactions],
                        [NumberOfRetriedItems],
                        [ApplicationExceptionsProcessingTime],
                        [BusinessExceptionsProcessingTime],
                        [SuccessfulTransactionsProcessingTime],
                        [TenantId],
                        [OrganizationUnitId],
                        [NumberOfRemainingTransactions],
                        [NumberOfInProgressTransactions],
                        [NumberOfAbandonedTransactions])
                    SELECT
                        agg.QueueDefinitionId,
                        agg.ProcessingTime,
                        agg.ReportType,
                        ISNULL(agg.NumberOfApplicationExceptions, 0),
                        ISNULL(agg.NumberOfBusinessExceptions, 0),
                        ISNULL(agg.NumberOfSuccessfulTransactions, 0),
                        ISNULL(agg.NumberOfRetriedItems, 0),
                        ISNULL(agg.ApplicationExceptionsProcessingTime, 0),
                        ISNULL(agg.BusinessExceptionsProcessingTime, 0),
                        ISNULL(agg.SuccessfulTransactionsProcessingTime, 0),
                        qd.TenantId,
                        qd.OrganizationUnitId,
                        agg.NumberOfRemainingItems,
                        agg.NumberOfInProgressItems,
                        agg.NumberOfAbandonedTransactions
                    FROM agg
                    INNER JOIN QueueDefinitions qd ON agg.QueueDefinitionId = qd.Id
                    WHERE qd.IsDeleted = 0;";
        }

        public QueueProcessingRecordsRepository(IDbContextProvider<UiPathDbContext> dbContextProvider, ITenantManager tenantManager)
            : base(dbContextProvider)
        {
            _tenantManager = tenantManager;
        }

        /// <summary>
        /// Reads the clock once so that every switcher's batch uses the same window starts. It then
        /// processes the switchers one after another and sums the rows each inserted into staging.
        /// The total does not include rows moved by the table swap. If one batch throws, the loop
        /// stops and later switchers are not processed.
        /// </summary>
        public async Task<int> CalculateStatsAsync()
        {
            var now = Clock.Now;
            var inserted = 0;

            foreach (Func<IDisposable> switcher in await _tenantManager.GetDbSwitchers(UnitOfWorkManager))
            {
                inserted += await CalculateStatsAsync(now, switcher);
            }

            return inserted;
        }

        public Task<int> CleanupAsync(long queueId)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Runs the stored procedure named by Constants.UpdateUncompletedItemsProcedureName,
        /// passing the minute limit as an int parameter. It returns the affected-row count reported
        /// by the database.
        /// </summary>
        public Task<int> UpdateUncompletedItemsAsync(int inProgressMaxMinutes)
        {
            return Context.Database.ExecuteSqlCommandAsync(
                $"EXEC {Constants.UpdateUncompletedItemsProcedureName} @InProgressMaxTime",
                new SqlParameter("@InProgressMaxTime", SqlDbType.Int) { Value = inProgressMaxMinutes });
        }

        /// <summary>
        /// Runs one full rebuild while the given switcher's effect is active and returns the number
        /// of rows written to staging.
        /// </summary>
        private async Task<int> CalculateStatsAsync(DateTime now, Func<IDisposable> dbSwitcher)
        {
            var inserted = 0;
            // RequiresNew gives the rebuild its own transaction, independent of any ambient unit
            // of work. ReadUncommitted lets the aggregates read QueueItems without waiting on
            // writers' locks, so uncommitted item changes can be counted.
            using (var uow = UnitOfWorkManager.Begin(new UnitOfWorkOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted, Scope = TransactionScopeOption.RequiresNew }))
            {
                // The switcher is invoked inside the unit of work, and its result is disposed only
                // after CompleteAsync. All statements below and the commit therefore run under it.
                using (dbSwitcher())
                {
                    // Minute rows cover items finished after a start one hour back, passed through
                    // Truncate with a ten-minute tick span. The hour rows below use a start one
                    // day back with a ten-hour span.
                    inserted += await Context.Database.ExecuteSqlCommandAsync(
                        InsertMinutelyStatsSql,
                        new SqlParameter("@unit", SqlDbType.Int) { Value = (int)UnitType.Minute },
                        new SqlParameter("@start", now.AddHours(-1).Truncate(TimeSpan.TicksPerMinute * 10)));

                    inserted += await Context.Database.ExecuteSqlCommandAsync(
                        InsertHourlyStatsSql,
                        new SqlParameter("@unit", SqlDbType.Int) { Value = (int)UnitType.Hour },
                        new SqlParameter("@start", now.AddDays(-1).Truncate(TimeSpan.TicksPerHour * 10)));

                    // Day rows start at midnight of the date one month before now; at 14:25, for
                    // example, the window opens at 00:00 of that earlier date.
                    inserted += await Context.Database.ExecuteSqlCommandAsync(
                        InsertDailyStatsSql,
                        new SqlParameter("@unit", SqlDbType.Int) { Value = (int)UnitType.Day },
                        new SqlParameter("@start", now.AddMonths(-1).Date));

                    inserted += await Context.Database.ExecuteSqlCommandAsync(InsertAllTimeStatsSql);

                    // SWITCH needs an empty target, so the live table is first moved into
                    // QueueProcessingRecordsOld, then the filled staging table goes into the now
                    // empty live table. After its switch, staging is left empty, and truncating
                    // Old empties it too, so both targets are ready for the next run.
                    await Context.Database.ExecuteSqlCommandAsync(@"ALTER TABLE QueueProcessingRecords SWITCH TO QueueProcessingRecordsOld;
                      ALTER TABLE QueueProcessingRecordsStaging SWITCH TO QueueProcessingRecords;
                      TRUNCATE TABLE QueueProcessingRecordsOld;");

                    // Reached only if every insert and the swap succeeded; an exception skips it,
                    // and the unit of work is disposed uncompleted.
                    await uow.CompleteAsync();
                }
            }

            return inserted;
        }
    }
}
