using Newtonsoft.Json;
using UiPath.Platform.Rbac.Enums;

namespace UiPath.Platform.Rbac.Services.DTOs;

/// <summary>
/// DirectoryGroupDto
/// </summary>
public class DirectoryGroupDto
{
    /// <summary>
    /// Gets or sets Identifier.
    /// </summary>
    [JsonProperty("identifier")]
    public Guid Identifier { get; set; }

    /// <summary>
    /// Gets or sets Name.
    /// </summary>
    [JsonProperty("name")]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets Email.
    /// </summary>
    [JsonProperty("email")]
    public string Email { get; set; }

    /// <summary>
    /// Gets or sets DisplayName.
    /// </summary>
    [JsonProperty("displayName")]
    public string DisplayName { get; set; }

    /// <summary>
    /// Gets or sets Source.
    /// </summary>
    [JsonProperty("source")]
    public string Source { get; set; }

    /// <summary>
    /// Gets or sets ObjectType.
    /// </summary>
    [JsonProperty("objectType")]
    public IdentityObjectType ObjectType { get; set; }
}
