using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog
{
    /// <summary>
    /// A folder that an entity of the catalog is linked to.
    /// </summary>
    public class FolderModel : JsonModelBase
    {
        [JsonPropertyName("key")]
        public Guid? Key { get; set; }

        [JsonPropertyName("displayName")]
        public string DisplayName { get; set; }

        [JsonPropertyName("fullyQualifiedName")]
        public string FullyQualifiedName { get; set; }

        [JsonPropertyName("path")]
        public string Path { get; set; }

        [JsonPropertyName("type")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public FolderType? Type { get; set; }
    }

    // The other bodies of the resource catalog that the client contract names; no code reads a
    // member of them, so each keeps every member it receives in AdditionalProperties.

    public class BackgroundTaskCount : JsonModelBase { }
    public class BatchProcessRequest : JsonModelBase { }
    public class BatchProcessResponse : JsonModelBase { }
    public class DataSyncResponse : JsonModelBase { }
    public class Feed : JsonModelBase { }
    public class FeedSourceStatus : JsonModelBase { }
    public class FolderScopeModel : JsonModelBase { }
    public class LabelModel : JsonModelBase { }
    public class TagModel : JsonModelBase { }
    public class TagNameModel : JsonModelBase { }
    public class TagReferencesModel : JsonModelBase { }
    public class TenantMigrationCompatibilityResponse : JsonModelBase { }
    public class TenantMigrationDataMoveResponse : JsonModelBase { }
    public class TenantMigrationPropertiesResponse : JsonModelBase { }
    public class TenantMigrationRequest : JsonModelBase { }
    public class TenantMigrationResponse : JsonModelBase { }
    public class TenantServiceInstance : JsonModelBase { }
    public class TenantUpdateModel : JsonModelBase { }
}
