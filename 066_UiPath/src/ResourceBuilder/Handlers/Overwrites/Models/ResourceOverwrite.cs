/*
 * Data shapes for resource overwrites. A per-user document holds per-tenant lists, and each entry
 * ties a solution resource key to an optional Overwrite naming a target resource and folder. Two
 * helper shapes pair an overwrite DTO with a configuration-match flag, or a resource key with its
 * validation error.
 */
using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Handlers.Overwrites.Models;

public class ResourceOverwriteData
{
    public required ResourceOverwritesDto ResourceOverwrite { get; set; }

    public required bool MatchingOverwriteConfiguration { get; set; }
}

public sealed record MissingOverwrite(string SolutionResourceKey, OverwriteValidationError Error);

public class UserResourceOverwrites
{
    public required string DocVersion { get; set; }
    public List<TenantResourceOverwrites> Tenants { get; set; } = [];
}

public class TenantResourceOverwrites
{
    public required Guid TenantKey { get; set; }

    public List<ResourceOverwrite> Resources { get; set; } = [];
}

public class ResourceOverwrite
{
    public required string SolutionResourceKey { get; set; }

    public long ReprovisioningIndex { get; set; }

    public Overwrite? Overwrite { get; set; }
}

public class Overwrite
{
    public required string ResourceKey { get; set; }

    public required string ResourceName { get; set; }

    public Guid? FolderKey { get; set; }

    public string? FolderFullyQualifiedName { get; set; }

    public string? FolderPath { get; set; }

    /// <summary>
    /// The enum is written and read as its member name rather than its number in JSON.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public required OverwriteType Type { get; set; }

    public string? Kind { get; set; }
}
