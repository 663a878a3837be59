/*
 * Holds the dead-letter queue criteria for SQL subscribers. A temporary queue and a permanent
 * queue each have their own retry count, time limit and criteria mode. The constructor fills these
 * criteria from the private defaults. Every other property keeps its type's default value until a
 * caller sets it.
 */
using DataAccess.Ledger.Common;
using System;

namespace DataAccess.Ledger.Config
{
    public class LedgerSqlDlqOptions
    {
        private const int _maxBatchSize = 1000;
        private const int _defaultDlqBatchSize = 50;
        private readonly TimeSpan _defaultPollInterval = TimeSpan.FromSeconds(300);


        private readonly int _defaultRetriesTemporaryDlq = 20;
        private readonly int _defaultRetriesPermanentDlq = 3;
        /// <summary>
        /// 21600 seconds is 6 hours for the temporary queue, and 172800 seconds is 48 hours for the
        /// permanent queue.
        /// </summary>
        private readonly TimeSpan _defaultDateTimeTemporaryDlq = TimeSpan.FromSeconds(21600);
        private readonly TimeSpan _defaultDateTimePermanentDlq = TimeSpan.FromSeconds(172800);
        private readonly SqlDlqOptionsEnum _defaultTemoraryDlqOptions = SqlDlqOptionsEnum.TimeOrRetries;
        private readonly SqlDlqOptionsEnum _defaultPermanentDlqOptions = SqlDlqOptionsEnum.TimeOrRetries;

        /// <summary>
        /// Enabled is not set here, so it starts false, and both batch size properties start at 0.
        /// </summary>
        public LedgerSqlDlqOptions()
        {
            this.TemoraryDlqOptions = this._defaultTemoraryDlqOptions;
            this.PermanentDlqOptions = this._defaultPermanentDlqOptions;
            this.RetriesTemporaryDlqCriteria = _defaultRetriesTemporaryDlq;
            this.RetriesPermanentDlqCriteria = _defaultRetriesPermanentDlq;
            this.TimeInSecondsTemporaryDlqCriteria = _defaultDateTimeTemporaryDlq;
            this.TimeInSecondsPermanentDlqCriteria = _defaultDateTimePermanentDlq;
        }
        public bool Enabled { get; set; }
        public SqlDlqOptionsEnum TemoraryDlqOptions { get; set; }
        public SqlDlqOptionsEnum PermanentDlqOptions { get; set; }
        public int RetriesTemporaryDlqCriteria { get; set; }
        public TimeSpan TimeInSecondsTemporaryDlqCriteria { get; set; }
        public int RetriesPermanentDlqCriteria { get; set; }
        public TimeSpan TimeInSecondsPermanentDlqCriteria { get; set; }
        public int BatchSizeTemporaryDlq { get; set; }
        public int BatchSizePermanentDlq { get; set; }



    }
}
