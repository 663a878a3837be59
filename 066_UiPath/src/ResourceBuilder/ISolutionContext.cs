/*
 * Contract for a solution bound to a path: it can be loaded, optionally forced to reload, and
 * saved, with or without a list of files to delete.
 */
using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder;

public interface ISolutionContext
{
    string Path { get; }

    bool IsReadOnly { get; }

    bool IsLoaded { get; }

    Dictionary<string, object> Items { get; }

    Task<SolutionDefinition> LoadAsync(bool force, CancellationToken cancellationToken = default);

    /// <summary>
    /// Default interface method, so implementers only provide the force overload; this form never
    /// forces a reload.
    /// </summary>
    Task<SolutionDefinition> LoadAsync(CancellationToken cancellationToken = default)
        => LoadAsync(force: false, cancellationToken);

    Task SaveChangesAsync(CancellationToken cancellationToken = default);

    Task SaveChangesAsync(FileDefinition[] filesToDelete , CancellationToken cancellationToken = default);
}
