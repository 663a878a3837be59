namespace UiPath.ResourceBuilder.Models.FileDefinitions;

/// <summary>
/// Represents a file within the solution context
/// </summary>
public class FileDefinition : ExtensibleEntity<string>
{
    /// <summary>
    /// The file name
    /// </summary>
    public required string Name { get; set; }

    /// <summary>
    /// The file kind
    /// </summary>
    public required string Kind { get; set; }

    /// <summary>
    /// The file version
    /// </summary>
    public string Version { get; set; } = null;

    /// <summary>
    /// The file location, with no default; it may stay null.
    /// </summary>
    public string Url { get; set; }
}
