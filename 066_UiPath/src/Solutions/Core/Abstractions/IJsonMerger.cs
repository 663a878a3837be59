using System.Text.Json;

namespace UiPath.Solutions.Core.Abstractions;

/// <summary>
/// Represents a service that can merge JSON strings.
/// </summary>
public interface IJsonMerger
{
    /// <summary>
    /// Merges two JSON strings.
    /// </summary>
    string Merge(string baseJson, string anotherJson);
}
