namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.EventHub;

/// <summary>
/// Settings read per named instance, keyed by the subscriber component id.
/// </summary>
public class EventHubOptions
{
    /// <summary>
    /// 1048576 bytes is 1 MiB; this value becomes the MaximumSizeInBytes of every batch created.
    /// </summary>
    public static readonly long DefaultEventHubMaxBatchSizeInBytes = 1048576;

    /// <summary>
    /// Gets or sets the eventHub connection string.
    /// </summary>
    public string EventHubConnectionString
    {
        // Required: a null or whitespace value makes the client constructor throw.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets a configurable batch size, after which the batch will be sent to the eventHub.
    /// </summary>
    public int BatchSize {
        get;
        set;
    } = 50;

    /// <summary>
    /// The poll interval in seconds
    /// </summary>
    public double PollIntervalInSeconds
    {
        get;
        set;
    } = 1;

    /// <summary>
    /// Gets or sets the maximum size of the EventHub batch size in bytes.
    /// </summary>
    public long EventHubMaxBatchSizeInBytes { get; set; } = DefaultEventHubMaxBatchSizeInBytes;

    /// <summary>
    /// Gets or sets a value indicating whether to skip entities larger than the maximum EventHub batch.
    /// </summary>
    public bool SkipMessagesLargerThanBatchSize { get; set; }
}
