namespace UiPath.Studio.App.Desktop.TreeNodes.TreeNodeOperations
{
    /// <summary>
    /// A filter of a tree: it may hide the node (IsVisible) and returns true when the node is done
    /// with, so the filters after it are not applied.
    /// </summary>
    public delegate bool ShouldStopAction<T>(TreeNodeViewModel<T> item);
}
