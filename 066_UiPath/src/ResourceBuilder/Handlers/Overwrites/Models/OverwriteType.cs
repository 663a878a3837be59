/*
 * Overwrite kinds; the converter writes them as names in JSON.
 */
using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Handlers.Overwrites.Models;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum OverwriteType
{
    Install,
    Reference,
    ExistingFolder
}
