using System.Text.Json;
using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class FolderHierarchyModel
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        [JsonPropertyName("key")]
        public System.Nullable<System.Guid> Key { get; set; }

        [JsonPropertyName("fullyQualifiedName")]
        public string FullyQualifiedName { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }

        [JsonPropertyName("isPersonal")]
        public System.Nullable<bool> IsPersonal { get; set; }

        [JsonPropertyName("parentKey")]
        public System.Nullable<System.Guid> ParentKey { get; set; }

        [JsonPropertyName("folderPath")]
        public string FolderPath { get; set; }

        [JsonPropertyName("hasChildren")]
        public System.Nullable<bool> HasChildren { get; set; }

        [JsonPropertyName("folderType")]
        [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
        public System.Nullable<FolderType> FolderType { get; set; }

        [JsonPropertyName("isModern")]
        public System.Nullable<bool> IsModern { get; set; }

        [JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class FolderHierarchyModelPageResultDto
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        [JsonPropertyName("pageItems")]
        public System.Collections.Generic.IReadOnlyList<FolderHierarchyModel> PageItems { get; set; }

        [JsonPropertyName("count")]
        public System.Nullable<int> Count { get; set; }

        [JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class GlobalFilterModel
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        [JsonPropertyName("offset")]
        public EntityModel Offset { get; set; }

        [JsonPropertyName("pageDirection")]
        [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
        public System.Nullable<PageDirection> PageDirection { get; set; }

        [JsonPropertyName("take")]
        public System.Nullable<int> Take { get; set; }

        [JsonPropertyName("skip")]
        public System.Nullable<int> Skip { get; set; }

        [JsonPropertyName("orderByColumn")]
        public string OrderByColumn { get; set; }

        [JsonPropertyName("orderByDirection")]
        [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
        public System.Nullable<OrderByDirection> OrderByDirection { get; set; }

        [JsonPropertyName("folderScopes")]
        public System.Collections.Generic.IReadOnlyList<FolderScopeModel> FolderScopes { get; set; }

        [JsonPropertyName("tenantScopes")]
        public System.Collections.Generic.IReadOnlyList<string> TenantScopes { get; set; }

        [JsonPropertyName("accountKey")]
        public System.Nullable<System.Guid> AccountKey { get; set; }

        [JsonPropertyName("tenantKey")]
        public System.Nullable<System.Guid> TenantKey { get; set; }

        [JsonPropertyName("tags")]
        public System.Collections.Generic.IReadOnlyList<TagModel> Tags { get; set; }

        [JsonPropertyName("source")]
        public string Source { get; set; }

        [JsonPropertyName("nameContains")]
        public string NameContains { get; set; }

        [JsonPropertyName("entitySubTypes")]
        public System.Collections.Generic.IReadOnlyList<string> EntitySubTypes { get; set; }

        [JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class LabelModelPaginationResult
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        [JsonPropertyName("count")]
        public System.Nullable<long> Count { get; set; }

        [JsonPropertyName("value")]
        public System.Collections.Generic.IReadOnlyList<LabelModel> Value { get; set; }

        [JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class TagFilterModel
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        [JsonPropertyName("offset")]
        public string Offset { get; set; }

        [JsonPropertyName("pageDirection")]
        [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
        public System.Nullable<PageDirection> PageDirection { get; set; }

        [JsonPropertyName("take")]
        public System.Nullable<int> Take { get; set; }

        [JsonPropertyName("skip")]
        public System.Nullable<int> Skip { get; set; }

        [JsonPropertyName("orderByColumn")]
        public string OrderByColumn { get; set; }

        [JsonPropertyName("orderByDirection")]
        [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
        public System.Nullable<OrderByDirection> OrderByDirection { get; set; }

        [JsonPropertyName("accountKey")]
        public System.Nullable<System.Guid> AccountKey { get; set; }

        [JsonPropertyName("tenantKey")]
        public System.Nullable<System.Guid> TenantKey { get; set; }

        [JsonPropertyName("startsWith")]
        public string StartsWith { get; set; }

        [JsonPropertyName("type")]
        [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
        public System.Nullable<TagType> Type { get; set; }

        [JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class TagNameModelPaginationResult
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        [JsonPropertyName("count")]
        public System.Nullable<long> Count { get; set; }

        [JsonPropertyName("value")]
        public System.Collections.Generic.IReadOnlyList<TagNameModel> Value { get; set; }

        [JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class TagValueFilterModel
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        [JsonPropertyName("offset")]
        public string Offset { get; set; }

        [JsonPropertyName("pageDirection")]
        [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
        public System.Nullable<PageDirection> PageDirection { get; set; }

        [JsonPropertyName("take")]
        public System.Nullable<int> Take { get; set; }

        [JsonPropertyName("skip")]
        public System.Nullable<int> Skip { get; set; }

        [JsonPropertyName("orderByColumn")]
        public string OrderByColumn { get; set; }

        [JsonPropertyName("orderByDirection")]
        [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
        public System.Nullable<OrderByDirection> OrderByDirection { get; set; }

        [JsonPropertyName("accountKey")]
        public System.Nullable<System.Guid> AccountKey { get; set; }

        [JsonPropertyName("tenantKey")]
        public System.Nullable<System.Guid> TenantKey { get; set; }

        [JsonPropertyName("startsWith")]
        public string StartsWith { get; set; }

        [JsonPropertyName("type")]
        [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
        public System.Nullable<TagType> Type { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("labelKey")]
        public System.Nullable<System.Guid> LabelKey { get; set; }

        [JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class TagValueModel
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        [JsonPropertyName("key")]
        public System.Nullable<System.Guid> Key { get; set; }

        [JsonPropertyName("displayValue")]
        public string DisplayValue { get; set; }

        [JsonPropertyName("normalizedValue")]
        public string NormalizedValue { get; set; }

        [JsonPropertyName("entityReferencesCount")]
        public System.Collections.Generic.IReadOnlyList<TagReferencesModel> EntityReferencesCount { get; set; }

        [JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class TagValueModelPaginationResult
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        [JsonPropertyName("count")]
        public System.Nullable<long> Count { get; set; }

        [JsonPropertyName("value")]
        public System.Collections.Generic.IReadOnlyList<TagValueModel> Value { get; set; }

        [JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class TenantCreateModel
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        [JsonPropertyName("tenantId")]
        public System.Nullable<System.Guid> TenantId { get; set; }

        [JsonPropertyName("organizationId")]
        public System.Nullable<System.Guid> OrganizationId { get; set; }

        [JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class TenantMigrationDataMoveRequest
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        [JsonPropertyName("callbackUrl")]
        public string CallbackUrl { get; set; }

        [JsonPropertyName("migrationCorrelationId")]
        public string MigrationCorrelationId { get; set; }

        [JsonPropertyName("intermediaryStorageSAS")]
        public string IntermediaryStorageSAS { get; set; }

        [JsonPropertyName("compatibilityChecksum")]
        public string CompatibilityChecksum { get; set; }

        [JsonPropertyName("peerProperties")]
        public System.Collections.Generic.IReadOnlyDictionary<string, string> PeerProperties { get; set; }

        [JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); } set { _additionalProperties = value; } }
    }
}
