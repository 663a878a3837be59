using System;
using System.Text.Json.Serialization;
using UiPath.ResourceBuilder.Models.Helpers.Extensions;

namespace UiPath.ResourceBuilder.Models.FileDefinitions;

/// <summary>
/// Represents a folder within the solution context, which can contain resources and other folders
/// </summary>
public class FolderDefinition : ExtensibleEntity<Guid>
{
    /// <summary>
    /// The fully qualified name of a <see cref="FolderDefinition"/> i.e.: SecondLevelParent/FirstLevelParent/Folder
    /// </summary>
    public required string FullyQualifiedName { get; set; }

    /// <summary>
    /// The path of the <see cref="FolderDefinition"/> using guids of its parents
    /// </summary>
    public required string Path { get; set; }

    /// <summary>
    /// The name associated with a solution folder.
    /// </summary>
    [JsonIgnore]
    public string Name => FullyQualifiedName.GetFolderName();
}
