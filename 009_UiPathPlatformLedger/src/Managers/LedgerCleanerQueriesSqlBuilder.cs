/*
 * Builds, for one schema, the SQL batch that deletes old ledger rows once every subscriber has
 * read past them. LedgerCleanerQueries caches one builder per schema, and the caller fills the
 * batch-size and age placeholders with string.Format before running it.
 */
namespace UiPath.Platform.Ledger.Managers
{
    public class LedgerCleanerQueriesSqlBuilder : LedgerQueriesSqlBuilderBase
    {
        /// <summary>
        /// The schema is filled in now, and the doubled braces remain as {0} for the row count and
        /// {1} for the age in days. Example: subscribers at LedgerId 120 and 150 give a minimum of
        /// 120, so a batch of 100–119 is deleted and a batch of 100–130 is kept whole. A batch is
        /// also kept when there are no subscribers, when the batch is empty, or when the app lock
        /// is not granted within 5000 ms. Rows listed in LedgerDlq are never picked.
        /// </summary>
        public string LedgerCleanupStatement => $@"/* Ledger.LedgerCleanupStatement */
                DECLARE @MinUnReadLedgerId AS BIGINT
                DECLARE @MaxLedgerIdToBeDeleted AS BIGINT

                SELECT @MinUnReadLedgerId = (
                    SELECT MIN(LedgerId)
                    FROM [{DbSchema}].LedgerSubscribers
                )

                DECLARE @ledgerIdsToBeDeleted TABLE (LedgerId BIGINT)
                INSERT INTO @ledgerIdsToBeDeleted
                SELECT TOP {{0}} LedgerId FROM [{DbSchema}].Ledger  as mainLedger WITH (NOLOCK, FORCESEEK)
                        WHERE DATEADD(day, -{{1}}, GetDate()) > CreationTime
                        AND NOT EXISTS (SELECT LedgerId FROM [{DbSchema}].[LedgerDlq] as dlq where dlq.LedgerId = mainLedger.LedgerId)
                        ORDER BY LedgerId asc

                SELECT @MaxLedgerIdToBeDeleted = (
                    SELECT MAX(t.val)
                    FROM (
                        SELECT LedgerId AS val FROM @ledgerIdsToBeDeleted
                    ) as t
                )

                BEGIN TRANSACTION
                DECLARE @Resource AS NVARCHAR(255)
                DECLARE @LockResult INT

                SET @Resource = 'Ledger.Cleaner'

                EXEC @LockResult = sp_getapplock @Resource, 'Exclusive', 'Transaction', 5000;

                IF (@LockResult >= 0)
                BEGIN
                    IF (@MinUnReadLedgerId > @MaxLedgerIdToBeDeleted)
                    BEGIN
	                    DELETE FROM [{DbSchema}].Ledger
                            OUTPUT {LedgerQueriesSqlBuilderBase.LedgerDeletedTableFieldNames}
	                    WHERE LedgerId in (
                            SELECT LedgerId AS val FROM @ledgerIdsToBeDeleted
	                    )
                    END
                END

                COMMIT TRANSACTION
                ";

        public LedgerCleanerQueriesSqlBuilder(string dbSchema)
            : base(dbSchema)
        {
        }
    }
}
