using Microsoft.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models;

/// <summary>
/// Keeps a source file's path, whether it needs parsing again, and its Roslyn syntax tree.
/// </summary>
internal record SourceSyntaxTree(string Path, bool IsDirty, SyntaxTree SyntaxTree)
{
    /// <summary>
    /// Settable: the code builder marks a cached tree dirty in place when its file changes.
    /// </summary>
    public bool IsDirty { get; set; } = IsDirty;

    /// <summary>
    /// A new entry holds only its path: marked dirty, with no syntax tree yet.
    /// </summary>
    public SourceSyntaxTree(string path) : this(path, true, null)
    {
    }
}
