/*
 * Keeps a file path together with its Roslyn SyntaxTree, a dirty flag and a design code hash in
 * one record. The path-only constructor builds an entry marked dirty, with hash 0 and no tree.
 * DesignCodeHash has no setter, so only a constructor can assign it.
 */
using Microsoft.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models;

internal record SourceSyntaxTree
{
    public string Path { get; set; }
    public bool IsDirty { get; set; }
    public int DesignCodeHash { get; }

    public SyntaxTree SyntaxTree { get; set; }

    public SourceSyntaxTree(string path, bool isDirty, int designCodeHash, SyntaxTree syntaxTree)
    {
        Path = path;
        IsDirty = isDirty;
        DesignCodeHash = designCodeHash;
        SyntaxTree = syntaxTree;
    }

    public SourceSyntaxTree(string path)
        : this(path, isDirty: true, designCodeHash: 0, syntaxTree: null) { }
}
