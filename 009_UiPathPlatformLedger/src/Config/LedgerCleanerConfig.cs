using System;
using UiPath.Platform.Ledger.Config.Interfaces;

namespace UiPath.Platform.Ledger.Config
{
    /// <summary>
    /// Settings for the cleanup job; the constructor sets the defaults.
    /// </summary>
    public class LedgerCleanerConfig : IComponentConfig, ILedgerCleanerConfiguration
    {
        /// <summary>
        /// Upper limit for BatchSize; larger values are cut down to this.
        /// </summary>
        private const int _maxBatchSize = 5000;
        private static readonly string _defaultDbSchema = "dbo";
        private int _defaultBatchSize = 1000;
        private static readonly TimeSpan _defaultPollInterval = TimeSpan.FromSeconds(5);
        private const int _delayInDaysToCleanupStaleMessages = 7;

        public LedgerCleanerConfig()
        {
            BatchSize = _defaultBatchSize;
            PollInterval = _defaultPollInterval;
            DbSchema = _defaultDbSchema;
            MessageStorageBeforeCleanupInDays = _delayInDaysToCleanupStaleMessages;
        }

        public bool Enabled { get; set;}

        public string? ComponentId { get; set; }
        public string? InstanceId { get; set; }
        public string? ConnectionString { get; set; }

        /// <summary>
        /// If True - will spawn a new connection of the same type using the same connection string
        /// (using ConnectionFactory)
        /// Otherwise will use the existing connection (the one that comes from dependency injection).
        /// 
        /// </summary>
        public bool EstablishNewConnection { get; set; }


        public string? Context { get; set; }

        /// <summary>
        /// Defaults to 7, used for the cleanup of stale messages.
        /// </summary>
        public int MessageStorageBeforeCleanupInDays { get; set; }

        /// <summary>
        /// Polling frequency which is attempted (this value may be ignored
        /// if the previous sweeping cycle is taking too much)
        /// </summary>
        public TimeSpan PollInterval { get; set; }

        /// <summary>
        /// The setter caps the value but does not raise a minimum, so zero or a negative number is
        /// stored as given. Example: 8000 becomes 5000.
        /// </summary>
        public int BatchSize
        {
            get
            {
                return _defaultBatchSize;
            }

            set
            {
                _defaultBatchSize = value;

                if (_defaultBatchSize > _maxBatchSize)
                {
                    _defaultBatchSize = _maxBatchSize;
                }
            }
        }

        /// <summary>
        /// The default schema name
        /// </summary>
        public string DbSchema { get; set; }

        public string ToDebugLog()
        {
            return $" sql Config [ BatchSize := {BatchSize}, Polling time := {PollInterval}, DbSchema := {DbSchema}, MessageStorageBeforeCleanupInDays := {MessageStorageBeforeCleanupInDays}]";
        }
    }
}
