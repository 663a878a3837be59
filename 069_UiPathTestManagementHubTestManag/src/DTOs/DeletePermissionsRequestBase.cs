/*
 * Abstract base for permission removal requests, holding the user or group ids affected.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public abstract class DeletePermissionsRequestBase
{
    [JsonProperty("userOrGroupIds")]
    public Guid[] UserOrGroupIds { get; set; }
}
