/*
 * Adds export details to a solution resource entity: optional value and path, fully qualified
 * name, optional folder key, and a dependency set starting empty.
 */
using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder.Models;

public class ExportableSolutionResourceItem : SolutionResourceEntity
{
    public string? Value { get; set; }

    public string FullyQualifiedName { get; set; }

    public string? Path { get; set; }

    /// <summary>
    /// Resource Location
    /// </summary>
    public Guid? FolderKey { get; set; }

    public HashSet<ResourceDependency> Dependencies { get; set; } = [];
}
