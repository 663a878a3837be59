/*
 * Holds the identity server authority and client id from the identityServerConfiguration section.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Configuration.Abstractions.DTOs;

public class IdentityServerConfigurationDto
{
    [JsonProperty("authority")]
    public string Authority { get; set; }

    [JsonProperty("identityServerClientId")]
    public string IdentityServerClientId { get; set; }
}
