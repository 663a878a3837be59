/*
 * Configuration of one resource keyed by a string: an API version, spec values by name, a set of
 * locks and optional overwrite data. The constructor sets Key and carries SetsRequiredMembers, so
 * creating an instance needs no object initializer for required members.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder.Models.Response;

public class ResourceConfiguration : ExtensibleEntity<string>
{
    [SetsRequiredMembers]
    public ResourceConfiguration(string key)
    {
        Key = key;
    }

    public string? ApiVersion { get; set; }
    public Dictionary<string, object> Spec { get; set; } = new();

    public HashSet<string> Locks { get; set; } = new();

    public ResourceOverwriteData? ResourceOverwrite { get; set; }
}
