using Newtonsoft.Json;

namespace UiPath.Platform.Rbac.Services.DTOs;

/// <summary>
/// MembershipCommand
/// </summary>
public class MembershipCommand
{
    /// <summary>
    /// Gets or sets UserId.
    /// </summary>
    [JsonProperty("userId")]
    public Guid UserId { get; set; }

    /// <summary>
    /// Gets or sets GroupIds.
    /// </summary>
    [JsonProperty("groupIds")]
    public IEnumerable<Guid> GroupIds { get; set; }
}
