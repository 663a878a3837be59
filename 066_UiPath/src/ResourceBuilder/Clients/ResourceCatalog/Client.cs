namespace UiPath.ResourceBuilder.Clients.ResourceCatalog
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DataSyncItem
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;
        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
        [System.Text.Json.Serialization.JsonPropertyName("accountKey")]
        public System.Guid? AccountKey { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("tenantKey")]
        public System.Guid? TenantKey { get; set; } = default!;
    }
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DataSyncProgress
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;
        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
        [System.Text.Json.Serialization.JsonPropertyName("correlationId")]
        public System.Guid? CorrelationId { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("syncStatusCounts")]
        public TenantSyncStatusCount SyncStatusCounts { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("tasksCounts")]
        public BackgroundTaskCount TasksCounts { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("isComplete")]
        public bool? IsComplete { get; set; } = default!;
    }
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DataSyncRequest
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;
        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
        [System.Text.Json.Serialization.JsonPropertyName("items")]
        public System.Collections.Generic.IReadOnlyList<DataSyncItem> Items { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("feeds")]
        public System.Collections.Generic.IReadOnlyList<string> Feeds { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("feedSources")]
        public System.Collections.Generic.IReadOnlyList<string> FeedSources { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("mode")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public DataSyncMode? Mode { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("ignoreMissingSources")]
        public bool? IgnoreMissingSources { get; set; } = default!;
    }
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EntityModel
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;
        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
        [System.Text.Json.Serialization.JsonPropertyName("entityKey")]
        public System.Guid? EntityKey { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("description")]
        public string Description { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("entityType")]
        public string EntityType { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("tags")]
        public System.Collections.Generic.IReadOnlyList<TagModel> Tags { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("folders")]
        public System.Collections.Generic.IReadOnlyList<FolderModel> Folders { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("linkedFoldersCount")]
        public int? LinkedFoldersCount { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("source")]
        public string Source { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("scope")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public EntityScope? Scope { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("searchState")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public EntitySearchState? SearchState { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("timestamp")]
        public System.DateTime? Timestamp { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("folderKey")]
        public System.Guid? FolderKey { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("folderKeys")]
        public System.Collections.Generic.IReadOnlyList<System.Guid> FolderKeys { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("tenantKey")]
        public System.Guid? TenantKey { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("accountKey")]
        public System.Guid? AccountKey { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("userKey")]
        public System.Guid? UserKey { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("dependencies")]
        public System.Collections.Generic.IReadOnlyList<System.Guid> Dependencies { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("customData")]
        public string CustomData { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("entitySubType")]
        public string EntitySubType { get; set; } = default!;
    }
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EntityModelPaginationResult
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;
        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
        [System.Text.Json.Serialization.JsonPropertyName("count")]
        public long? Count { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("value")]
        public System.Collections.Generic.IReadOnlyList<EntityModel> Value { get; set; } = default!;
    }
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class FeedConfig
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;
        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
        [System.Text.Json.Serialization.JsonPropertyName("scopes")]
        public System.Collections.Generic.IReadOnlyList<string> Scopes { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("maxRequestsPerMinute")]
        public int? MaxRequestsPerMinute { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("delayBetweenRequestsMs")]
        public int? DelayBetweenRequestsMs { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("pageSize")]
        public int? PageSize { get; set; } = default!;
    }
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class FeedSourceConfig
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;
        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
        [System.Text.Json.Serialization.JsonPropertyName("maxRequestsPerMinute")]
        public int? MaxRequestsPerMinute { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("delayBetweenRequestsMs")]
        public int? DelayBetweenRequestsMs { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("pageSize")]
        public int? PageSize { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("ignore404")]
        public bool? Ignore404 { get; set; } = default!;
    }
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class FeedStatus
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;
        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("status")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public SyncStatus? Status { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("downloadStatus")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public SyncStatus? DownloadStatus { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("processStatus")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public SyncStatus? ProcessStatus { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("downloadedCount")]
        public long? DownloadedCount { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("processedCount")]
        public long? ProcessedCount { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("startTime")]
        public System.DateTime? StartTime { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("endTime")]
        public System.DateTime? EndTime { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("sourceStatuses")]
        public System.Collections.Generic.IReadOnlyDictionary<string, FeedSourceStatus> SourceStatuses { get; set; } = default!;
    }
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class FolderDto
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;
        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
        [System.Text.Json.Serialization.JsonPropertyName("key")]
        public System.Guid? Key { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("fullyQualifiedName")]
        public string FullyQualifiedName { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("isPersonal")]
        public bool? IsPersonal { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("folderType")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public FolderType? FolderType { get; set; } = default!;
    }
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class FolderEntityModel
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;
        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
        [System.Text.Json.Serialization.JsonPropertyName("folderKey")]
        public System.Guid? FolderKey { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("folderName")]
        public string FolderName { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("folderCode")]
        public string FolderCode { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("fullyQualifiedName")]
        public string FullyQualifiedName { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("folderType")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public FolderType? FolderType { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("folderPath")]
        public string FolderPath { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("entityKey")]
        public System.Guid? EntityKey { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("entityName")]
        public string EntityName { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("entityDescription")]
        public string EntityDescription { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("entityType")]
        public string EntityType { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("entitySubType")]
        public string EntitySubType { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("entitySource")]
        public string EntitySource { get; set; } = default!;
    }
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class FolderEntityModelCursorPaginationResult
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;
        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
        [System.Text.Json.Serialization.JsonPropertyName("items")]
        public System.Collections.Generic.IReadOnlyList<FolderEntityModel> Items { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("totalCount")]
        public int? TotalCount { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("nextPage")]
        public string NextPage { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("previousPage")]
        public string PreviousPage { get; set; } = default!;
    }
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class FolderFilterModel
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;
        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
        [System.Text.Json.Serialization.JsonPropertyName("offset")]
        public EntityModel Offset { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("pageDirection")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public PageDirection? PageDirection { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("take")]
        public int? Take { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("skip")]
        public int? Skip { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("orderByColumn")]
        public string OrderByColumn { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("orderByDirection")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public OrderByDirection? OrderByDirection { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("folderKey")]
        public System.Guid? FolderKey { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("tenantKey")]
        public System.Guid? TenantKey { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("accountKey")]
        public System.Guid? AccountKey { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("folderScopes")]
        public System.Collections.Generic.IReadOnlyList<string> FolderScopes { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("tags")]
        public System.Collections.Generic.IReadOnlyList<TagModel> Tags { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("source")]
        public string Source { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("nameContains")]
        public string NameContains { get; set; } = default!;
        [System.Text.Json.Serialization.JsonPropertyName("entitySubTypes")]
        public System.Collections.Generic.IReadOnlyList<string> EntitySubTypes { get; set; } = default!;
    }
}

#pragma warning restore 1591
