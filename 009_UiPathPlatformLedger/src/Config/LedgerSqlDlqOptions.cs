/*
 * Holds dead-letter-queue polling settings for the SQL ledger. The constructor sets the defaults:
 * disabled, batches of 50, a 60-second poll interval and a retry threshold of 10. Each of these
 * can be overwritten after construction.
 */
using System;

namespace UiPath.Platform.Ledger.Config
{
    public class LedgerSqlDlqOptions
    {
        private const bool _enabled = false;
        private const int _defaultDlqBatchSize = 50;
        private readonly TimeSpan _defaultPollInterval = TimeSpan.FromSeconds(60);
        private readonly int _defaultRetriesDlq = 10;

        public LedgerSqlDlqOptions()
        {
            Enabled = _enabled;
            BatchSizeDlq = _defaultDlqBatchSize;
            PollIntervalDlq = _defaultPollInterval;
            RetriesThresholdDlq = _defaultRetriesDlq;
        }

        public bool Enabled { get; set; }
        public int RetriesThresholdDlq { get; set; }
        public int BatchSizeDlq { get; set; }
        public TimeSpan PollIntervalDlq { get; set; }
    }
}
