using Newtonsoft.Json;

namespace UiPath.Platform.Rbac.DTOs;

/// <summary>
/// RBAC exception response data
/// </summary>
internal class RbacErrorResponse
{
    /// <summary>
    /// Resource type
    /// </summary>
    [JsonProperty("resourceType")]
    public string ResourceType { get; set; }

    /// <summary>
    /// Resource key
    /// </summary>
    [JsonProperty("resourceKey")]
    public Guid ResourceKey { get; set; }

    /// <summary>
    /// Resource key name
    /// </summary>
    [JsonProperty("resourceKeyName")]
    public string ResourceKeyName { get; set; }

    /// <summary>
    /// Error message
    /// </summary>
    [JsonProperty("message")]
    public string Message { get; set; }

    /// <summary>
    /// Error code
    /// </summary>
    [JsonProperty("errorCode")]
    public string ErrorCode { get; set; }
}
