/*
 * A value type describing one resource kind and type that a project supports, with its service,
 * version and localized display names. ProvisionType is serialized by enum name, not by number.
 */
using System.Text.Json.Serialization;
using UiPath.ResourceBuilder.Models;

namespace UiPath.ResourceBuilder.Config.Projects;

public struct ProjectResourceDescriptor
{
    public string Kind { get; set; }
    public string Type { get; set; }
    public string Version { get; set; }
    public string ServiceName { get; set; }
    public string ResourceKindDisplayName { get; set; }
    public string ResourceKindPluralDisplayName { get; set; }
    public string ResourceTypeDisplayName { get; set; }
    
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public ProjectResourceProvisionType ProvisionType { get; set; }
}
