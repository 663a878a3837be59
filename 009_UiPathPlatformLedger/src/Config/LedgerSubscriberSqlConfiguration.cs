/*
 * Extends the subscriber settings with defaults for SQL polling, set in the constructor: batch
 * sizes of 50, a 5 s poll interval, a 60 s lease, a 5 s ack time, a 30 s visibility delay and the
 * dbo schema.
 */
using System;
using UiPath.Platform.Ledger.Common;

namespace UiPath.Platform.Ledger.Config;
public class LedgerSubscriberSqlConfiguration : LedgerSubscriberConfig
{
    private static readonly TimeSpan _defaultVisibleAfter = TimeSpan.FromSeconds(30);
    private static readonly TimeSpan _defaultPollInterval = TimeSpan.FromSeconds(5);
    private static readonly TimeSpan _defaultLeaseTime = TimeSpan.FromSeconds(60);
    private static readonly TimeSpan _defaultAckTime = TimeSpan.FromSeconds(5);
    private static readonly TimeSpan _defaultLockTimeout = TimeSpan.FromSeconds(10);

    private const int _defaultBatchSize = 50;
    private const int _maxBatchSize = 1000;
    private const int _defaultDeliveriesBatchSize = 50;
    /// <summary>
    /// Backing store for BatchSize despite its name; it is mutable because the BatchSize setter
    /// writes the clamped value here.
    /// </summary>
    private int _defaultDlqBatchSize = 50;

    private static readonly string _defaultDbSchema = "dbo";

    public LedgerSubscriberSqlConfiguration()
    {
        BatchSize = _defaultBatchSize;
        PollInterval = _defaultPollInterval;
        LeaseTime = _defaultLeaseTime;
        AckTime = _defaultAckTime;
        DeliveriesBatchSize = _defaultDeliveriesBatchSize;
        VisibleAfter = _defaultVisibleAfter;
        DbSchema = _defaultDbSchema;
        // Field initializers run before the constructor body, so _dlqOptions already holds the
        // instance created further down when this line runs.
        DlqOptions = _dlqOptions;
    }

    public TimeSpan VisibleAfter { get; set; }
    public TimeSpan PollInterval { get; set; }
    public TimeSpan LeaseTime { get; set; }
    public TimeSpan AckTime { get; set; }
    /// <summary>
    /// The only default set by an initializer instead of the constructor: 10 seconds.
    /// </summary>
    public TimeSpan LockTimeout { get; set; } = _defaultLockTimeout;
    public LedgerSqlDlqOptions DlqOptions { get; set; }
    public int BatchSize
    {
        get => _defaultDlqBatchSize;
        // Clamps only the upper bound: setting 2500 stores 1000, while 0 or a negative value is
        // stored unchanged.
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
    public string DbSchema { get; set; }

    private readonly LedgerSqlDlqOptions _dlqOptions = new();

    public string ToDebugLog()
    {
        // Reports only these five settings; the lock timeout, ack time, schema and dead-letter
        // options are not included.
        return $" sql Config [ BatchSize := {BatchSize}, Polling time := {PollInterval}, Lease := {LeaseTime} Visible After := {VisibleAfter} DeliveriesBatchSize := {DeliveriesBatchSize}]";
    }
}
