/*
 * Holds polling, lease, visibility and batch settings for a SQL-backed subscriber, plus DLQ
 * options and a link to the subscriber's general configuration. The constructor seeds 50 per
 * batch, a 10 second poll interval, a 60 second lease and a 30 second visibility delay. DlqOptions
 * and LedgerSubscriberConfiguration stay null until they are assigned.
 */
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config.Interfaces;
using System;

namespace DataAccess.Ledger.Config
{
    public class LedgerSubscriberSqlConfiguration
    {
        private const int _defaultBatchSize = 50;
        private const int _maxBatchSize = 1000;
        private const int _defaultDeliveriesBatchSize = 50;

        private readonly TimeSpan _defaultVisibleAfter = TimeSpan.FromSeconds(30);
        private readonly TimeSpan _defaultPollInterval = TimeSpan.FromSeconds(10);
        private readonly TimeSpan _defaultLeaseTime = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Backing field for BatchSize. The constructor writes 50 into it through the setter.
        /// </summary>
        private int _defaultDlqBatchSize = 50;

        public LedgerSubscriberSqlConfiguration()
        {
            this.BatchSize = _defaultBatchSize;
            this.PollInterval = this._defaultPollInterval;
            this.LeaseTime = this._defaultLeaseTime;
            this.DeliveriesBatchSize = _defaultDeliveriesBatchSize;
            this.VisibleAfter = this._defaultVisibleAfter;
        }

        public TimeSpan VisibleAfter { get; set; }
        public TimeSpan PollInterval { get; set; }
        public TimeSpan LeaseTime { get; set; }

        public LedgerSqlDlqOptions DlqOptions { get; set; }
        public int BatchSize
        {
            get { return _defaultDlqBatchSize; }
            // Values above 1000 are clamped, so setting 5000 stores 1000. Zero and negative values
            // are kept as given.
            set
            {
                _defaultDlqBatchSize = value;

                if (_defaultDlqBatchSize > _maxBatchSize)
                {
                    _defaultDlqBatchSize = _maxBatchSize;
                }
            }
        }
        public int DeliveriesBatchSize { get; set; }

        public ILedgerSubscriberConfiguration LedgerSubscriberConfiguration { get; set; }

        /// <summary>
        /// Formats the current values into one line for debug logging.
        /// </summary>
        public string ToDebugLog()
        {
            return $" sql Config [ BatchSize := {this.BatchSize}, Polling time := {this.PollInterval}, Lease := {this.LeaseTime} Visible After := {this.VisibleAfter} DeliveriesBatchSize := {this.DeliveriesBatchSize}]";
        }
    }
}
