/*
 * Resource scopes, serialized by name; Folder is the default value.
 */
using System.Text.Json.Serialization;

namespace UiPath.Solutions.Core.Abstractions;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ResourceScope
{
    Folder,
    Tenant,
    FolderAndTenant,
}
