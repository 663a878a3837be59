using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

/// <summary>
/// Serialized by name rather than number, so renaming members changes the JSON.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum SyncStatus
{
    None = 0,

    Success = 1,

    Failed = 2,

    InProgress = 3,

    Connected = 4,

    /// <summary>
    /// Changed here (a link or label) after the last sync.
    /// </summary>
    Updated = 5
}
