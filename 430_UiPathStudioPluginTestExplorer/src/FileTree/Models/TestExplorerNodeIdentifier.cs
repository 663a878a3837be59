/*
 * Identifies a tree node by its item path plus an optional argument index, which is null when the
 * constructor is given no index.
 */
namespace UiPath.Studio.Plugin.TestExplorer.FileTree.Models;

public readonly struct TestExplorerNodeIdentifier
{
    public string ItemPath { get; }
    public int? ArgumentIndex { get; }

    public TestExplorerNodeIdentifier(string itemPath, int? argumentIndex = default)
    {
        ItemPath = itemPath;
        ArgumentIndex = argumentIndex;
    }
}
