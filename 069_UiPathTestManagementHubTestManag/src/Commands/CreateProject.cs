/*
 * Command creating a project with a prefix. Authorization and active state both start as true, and
 * ToString renders the whole command as JSON through Json.NET.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateProject : BaseEntityCommand
{
    [JsonProperty("projectPrefix")]
    public string ProjectPrefix { get; set; }

    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }

    [JsonProperty("IsAuthorizationEnabled")]
    public bool IsAuthorizationEnabled { get; set; } = true;

    [JsonProperty("isActive")] public bool IsActive { get; set; } = true;
}
