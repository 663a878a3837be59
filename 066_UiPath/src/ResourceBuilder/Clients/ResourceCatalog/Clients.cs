namespace UiPath.ResourceBuilder.Clients.ResourceCatalog
{
    using System = global::System;

    /// <summary>The data payload associated with a tenant.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class TenantStatusData
    {
        private System.Collections.Generic.IDictionary<string, object>? _additionalProperties;

        /// <summary>Gets or sets the list of requested item feed keys and their corresponding item identifiers for the batch task.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("requestedFeeds")]
        public System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyList<string>>? RequestedFeeds { get; set; }

        /// <summary>Gets or sets the status of each requested item feed specific to the tenant.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("feedStatuses")]
        public System.Collections.Generic.IReadOnlyDictionary<string, FeedStatus>? FeedStatuses { get; set; }

        /// <summary>Gets or sets the overall tenant-level status of a batch task.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("status")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public SyncStatus? Status { get; set; }

        /// <summary>Gets or sets the overall tenant-level download status of a batch task.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("downloadStatus")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public SyncStatus? DownloadStatus { get; set; }

        /// <summary>Gets or sets the overall tenant-level process status of a batch task.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("processStatus")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public SyncStatus? ProcessStatus { get; set; }

        /// <summary>Gets or sets a value indicating whether the batch task for the tenant was successful.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("isSuccessful")]
        public bool? IsSuccessful { get; set; }

        /// <summary>Gets or sets the total number of items downloaded from origin.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("downloadedCount")]
        public long? DownloadedCount { get; set; }

        /// <summary>Gets or sets the total number of items processed from origin.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("processedCount")]
        public long? ProcessedCount { get; set; }

        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties
        {
            get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); }
            set { _additionalProperties = value; }
        }
    }

    /// <summary>The schema used to represent a tenant status.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class TenantStatusDto
    {
        private System.Collections.Generic.IDictionary<string, object>? _additionalProperties;

        /// <summary>Gets or sets the unique identifier of the tenant status.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public long? Id { get; set; }

        /// <summary>Gets or sets the account key.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("accountKey")]
        public System.Guid? AccountKey { get; set; }

        /// <summary>Gets or sets the tenant key.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("tenantKey")]
        public System.Guid? TenantKey { get; set; }

        /// <summary>Gets or sets the status.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("status")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public SyncStatus? Status { get; set; }

        /// <summary>Gets or sets the item creation time.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("creationTime")]
        public System.DateTime? CreationTime { get; set; }

        /// <summary>Gets or sets the start date.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("startDate")]
        public System.DateTime? StartDate { get; set; }

        /// <summary>Gets or sets the end date.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("endDate")]
        public System.DateTime? EndDate { get; set; }

        /// <summary>Gets or sets the details of the tenant status.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("details")]
        public TenantStatusData? Details { get; set; }

        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties
        {
            get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); }
            set { _additionalProperties = value; }
        }
    }

    /// <summary>Contains information about batch task status counts.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class TenantSyncStatusCount
    {
        private System.Collections.Generic.IDictionary<string, object>? _additionalProperties;

        /// <summary>Gets or sets the count of files in the "Pending" state.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("pendingCount")]
        public int? PendingCount { get; set; }

        /// <summary>Gets or sets the count of files in the "InProgress" state.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("inProgressCount")]
        public int? InProgressCount { get; set; }

        /// <summary>Gets or sets the count of files in the "Completed" state.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("completedCount")]
        public int? CompletedCount { get; set; }

        /// <summary>Gets or sets the count of files in the "Failed" state.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("failedCount")]
        public int? FailedCount { get; set; }

        /// <summary>Gets or sets the count of total files.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("totalCount")]
        public int? TotalCount { get; set; }

        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties
        {
            get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); }
            set { _additionalProperties = value; }
        }
    }

    /// <summary>A wrapper object containing translated values for a specified batch task.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ValueModel
    {
        private System.Collections.Generic.IDictionary<string, object>? _additionalProperties;

        /// <summary>Gets or sets the label key associated with the list of values.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("labelKey")]
        public System.Guid? LabelKey { get; set; }

        /// <summary>Gets or sets the list of values.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("values")]
        public System.Collections.Generic.IReadOnlyList<string>? Values { get; set; }

        /// <summary>Gets or sets the account key that identifies the account that owns the Orchestrator resource.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("accountKey")]
        public System.Guid? AccountKey { get; set; }

        /// <summary>Gets or sets the tenant key that identifies the tenant that contains the Orchestrator resource.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("tenantKey")]
        public System.Guid? TenantKey { get; set; }

        /// <summary>Gets or sets the user key that identifies the user that owns the Orchestrator resource.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("userKey")]
        public System.Guid? UserKey { get; set; }

        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties
        {
            get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); }
            set { _additionalProperties = value; }
        }
    }
}
