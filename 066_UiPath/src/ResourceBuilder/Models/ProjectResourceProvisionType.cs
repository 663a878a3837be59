/*
 * Project resource provision modes, read and written as names in JSON.
 */
using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Models;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ProjectResourceProvisionType
{
    Inline,
    DeepLink
}
