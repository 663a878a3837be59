/*
 * Describes how to reach an Orchestrator instance, which credential fields may be given, and
 * timing limits for polling and reconciliation, plus an optional event hub block. Most numeric
 * settings carry a constant default that both the initializer and DefaultValueHandling.Populate
 * apply. A JSON file that omits them therefore yields the same values as a new instance.
 * ShouldSerializeOrchestratorEventHub calls the nested class's IsEmptyOrDefault, so a null or
 * all-default hub block is left out when the configuration is written.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.TestManagementHub.Common.Configurations;

public class OrchestratorConfiguration
{
    private const int ReconciliationIntervalInSecondsDefaultValue = 300; // 5 minutes
    private const int ReconciliationMaxRetriesDefaultValue = 2;
    private const int PollingMaxRetriesDefaultValue = 2;
    private const int PollingTimeoutInSecondsDefaultValue = 180;
    private const int ReconciliationTimeoutInSecondsDefaultValue = 180;
    private const int ReconciliationExpirationInMinutesDefaultValue = 1440;
    private const int ReconciliationBufferInHoursDefaultValue = 72; // 3 days

    /// <summary>
    /// Url has no null or default handling, so it stays null when absent and is written as null.
    /// </summary>
    [JsonProperty("Url")] public string Url { get; set; }

    [JsonProperty("Tenant", NullValueHandling = NullValueHandling.Ignore)]
    public string Tenant { get; set; }

    [JsonProperty("ClientId", NullValueHandling = NullValueHandling.Ignore)]
    public string ClientId { get; set; }

    /// <summary>
    /// A missing key is filled with an empty string through Populate. An explicit JSON null is
    /// ignored instead, leaving the property null, so readers may see either null or empty.
    /// </summary>
    [JsonProperty("ClientSecret", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue("")]
    public string ClientSecret { get; set; }

    /// <summary>
    /// Read and written as the enum member name. An unrecognized name makes deserialization fail,
    /// and a missing key leaves the enum's default value.
    /// </summary>
    [JsonProperty("AuthenticationMethod")]
    [JsonConverter(typeof(StringEnumConverter))]
    public AuthenticationMethod AuthenticationMethod { get; set; }

    [JsonProperty("Username", NullValueHandling = NullValueHandling.Ignore)]
    public string Username { get; set; }

    [JsonProperty("Password", NullValueHandling = NullValueHandling.Ignore)]
    public string Password { get; set; }

    /// <summary>
    /// These two intervals use literal defaults instead of named constants. The attribute and the
    /// initializer must change together, or a missing key and a new instance would disagree.
    /// </summary>
    [JsonProperty("PollingInterval", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(5)]
    public int PollingInterval { get; set; } = 5;

    [JsonProperty("PollingBackOffInterval", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(60)]
    public int PollingBackOffInterval { get; set; } = 60;

    [JsonProperty("PollingEnabled", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(true)]
    public bool PollingEnabled { get; set; } = true;

    [JsonProperty("PollingMaxRetries", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(PollingMaxRetriesDefaultValue)]
    public int PollingMaxRetries { get; set; } = PollingMaxRetriesDefaultValue;

    [JsonProperty("PollingTimeoutInSeconds", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(PollingTimeoutInSecondsDefaultValue)]
    public int PollingTimeoutInSeconds { get; set; } = PollingTimeoutInSecondsDefaultValue;

    [JsonProperty("ReconciliationIntervalInSeconds", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(ReconciliationIntervalInSecondsDefaultValue)]
    public int ReconciliationIntervalInSeconds { get; set; } = ReconciliationIntervalInSecondsDefaultValue;

    [JsonProperty("ReconciliationMaxRetries", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(ReconciliationMaxRetriesDefaultValue)]
    public int ReconciliationMaxRetries { get; set; } = ReconciliationMaxRetriesDefaultValue;

    [JsonProperty("ReconciliationBufferInHours", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(ReconciliationBufferInHoursDefaultValue)]
    public int ReconciliationBufferInHours { get; set; } = ReconciliationBufferInHoursDefaultValue;

    [JsonProperty("ReconciliationTimeoutInSeconds", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(ReconciliationTimeoutInSecondsDefaultValue)]
    public int ReconciliationTimeoutInSeconds { get; set; } = ReconciliationTimeoutInSecondsDefaultValue;

    [JsonProperty("ReconciliationExpirationInMinutes", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(ReconciliationExpirationInMinutesDefaultValue)]
    public int ReconciliationExpirationInMinutes { get; set; } = ReconciliationExpirationInMinutesDefaultValue;

    /// <summary>
    /// There is no initializer, but false is also the bool default, so a missing key and a new
    /// instance agree.
    /// </summary>
    [JsonProperty("StreamingEnabled", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(false)]
    public bool StreamingEnabled { get; set; }

    [JsonProperty("OrchestratorEventHub", DefaultValueHandling = DefaultValueHandling.Populate)]
    public OrchestratorEventHubConfiguration OrchestratorEventHub { get; set; }

    /// <summary>
    /// With no DefaultValue attribute, Populate fills a missing key with the type default, 0.
    /// </summary>
    [JsonProperty("OrchestratorSyncTasksMaxDOP", DefaultValueHandling = DefaultValueHandling.Populate)]
    public int OrchestratorSyncTasksMaxDOP { get; set; }

    [JsonProperty("OverrideOrchestratorSyncTasksMaxDOP", DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool OverrideOrchestratorSyncTasksMaxDOP { get; set; } = false;


    /// <summary>
    /// Newtonsoft calls this by naming convention before writing OrchestratorEventHub. Returning
    /// false for null or an all-default block keeps the block out of the output.
    /// </summary>
    public bool ShouldSerializeOrchestratorEventHub()
    {
        return OrchestratorEventHub is not null && !OrchestratorEventHub.IsEmptyOrDefault();
    }
}

/// <summary>
/// Event hub connection, consumer, checkpoint storage and receive tuning. These properties use only
/// NullValueHandling.Ignore, so a missing key keeps the initializer value, and an explicit JSON
/// null, which an int or double could not hold, is skipped.
/// </summary>
public class OrchestratorEventHubConfiguration
{
    private const string DefaultCheckpointingStorageContainerName = "ehcheckpoints";
    private const int DefaultMaximumWaitTime = 10;
    private const int DefaultPrefetchCount = 300;
    private const int DefaultCacheEventCount = 100;
    private const double DefaultRetryTotalTimeInSeconds = 3600; // 1 hour
    private const double DefaultRetryTimeIntervalInSeconds = 30;
    
    [JsonProperty("ConnectionString")]
    public string ConnectionString { get; set; }
    [JsonProperty("ConsumerId")]
    public string ConsumerId { get; set; }

    [JsonProperty("StorageConnectionString", NullValueHandling = NullValueHandling.Ignore )]
    public string StorageConnectionString { get; set; }

    [JsonProperty("CheckpointingStorageContainerName", NullValueHandling = NullValueHandling.Ignore)]
    [DefaultValue(DefaultCheckpointingStorageContainerName)]
    public string CheckpointingStorageContainerName { get; set; } = DefaultCheckpointingStorageContainerName;

    [JsonProperty("MaximumWaitTime", NullValueHandling = NullValueHandling.Ignore)]
    [DefaultValue(DefaultMaximumWaitTime)]
    public int MaximumWaitTime { get; set; } = DefaultMaximumWaitTime;

    [JsonProperty("PrefetchCount", NullValueHandling = NullValueHandling.Ignore)]
    [DefaultValue(DefaultPrefetchCount)]
    public int PrefetchCount { get; set; } = DefaultPrefetchCount;

    [JsonProperty("CacheEventCount", NullValueHandling = NullValueHandling.Ignore)]
    [DefaultValue(DefaultCacheEventCount)]
    public int CacheEventCount { get; set; } = DefaultCacheEventCount;

    /// <summary>
    /// Both retry times take their defaults only from the initializers, 3600 and 30 seconds; they
    /// have no DefaultValue attribute.
    /// </summary>
    [JsonProperty("RetryTotalTimeInSeconds", NullValueHandling = NullValueHandling.Ignore)]
        public double RetryTotalTimeInSeconds { get; set; } = DefaultRetryTotalTimeInSeconds;
        [JsonProperty("RetryTimeIntervalInSeconds", NullValueHandling = NullValueHandling.Ignore)]
        public double RetryTimeIntervalInSeconds { get; set; } = DefaultRetryTimeIntervalInSeconds;

    /// <summary>
    /// True only when ConsumerId, ConnectionString and StorageConnectionString are null or empty
    /// and the container name, wait time, prefetch, cache count and retry interval equal their
    /// constants. For example, a block that sets only PrefetchCount to 500 is not default and gets
    /// written.
    /// </summary>
    public bool IsEmptyOrDefault()
    {
        return string.IsNullOrEmpty(ConsumerId) 
               && string.IsNullOrEmpty(ConnectionString) 
               && string.IsNullOrEmpty(StorageConnectionString)
               && CheckpointingStorageContainerName == DefaultCheckpointingStorageContainerName 
               && MaximumWaitTime == DefaultMaximumWaitTime 
               && PrefetchCount == DefaultPrefetchCount 
               && CacheEventCount == DefaultCacheEventCount 
               && RetryTimeIntervalInSeconds == DefaultRetryTimeIntervalInSeconds;
    }
}
