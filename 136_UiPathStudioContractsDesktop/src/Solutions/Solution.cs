/*
 * Holds a solution's persisted data (identity, resources and projects) alongside location fields
 * that JSON serialization skips, and declares a contract for fetching a solution URL
 * asynchronously.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.Desktop.Solutions;

public sealed class Solution : IPersistableItem
{
    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string? Description { get; set; }

    public List<SolutionResource> Resources { get; set; } = new();

    public List<SolutionProject> Projects { get; set; } = new();

    /// <summary>
    /// Excluded from JSON because it only mirrors Name.
    /// </summary>
    [JsonIgnore]
    public string DisplayName => Name;

    [JsonIgnore]
    public string? FilePath { get; set; }

    [JsonIgnore]
    public string? Url { get; set; }

    [JsonIgnore]
    public string? FactoryId { get; set; }
}

public interface ISolutionInfo
{
    /// <summary>
    /// The result can be null, and the token cancels the lookup.
    /// </summary>
    Task<string?> GetSolutionUrl(CancellationToken ct);
}
