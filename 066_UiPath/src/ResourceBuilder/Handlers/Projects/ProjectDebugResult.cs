/*
 * Holds the outcome of a debug request: a completion flag plus optional folder identifiers and
 * names.
 */
namespace UiPath.ResourceBuilder.Handlers.Projects;

public class ProjectDebugResult
{
    public required bool Complete { get; set; }

    public Guid? FolderId { get; init; }

    public long? InternalFolderId { get; init; }

    public Guid? FolderKey { get; init; }

    public string? FolderDisplayName { get; set; }

    public string? FolderFullyQualifiedName { get; set; }
}
