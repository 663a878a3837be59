/*
 * Command carrying a project's settings: id, name, description, prefix and time zone, with the
 * time zone held as a string. ToString returns the command serialized as JSON by Json.NET.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateProjectSettings : CommandBase
{
    [JsonProperty]
    public Guid Id { get; set; }
    [JsonProperty]
    public string Name { get; set; }
    [JsonProperty]
    public string Description { get; set; }
    [JsonProperty]
    public string ProjectPrefix { get; set; }
    public string ProjectTimeZone { get; set; }

    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }

}
