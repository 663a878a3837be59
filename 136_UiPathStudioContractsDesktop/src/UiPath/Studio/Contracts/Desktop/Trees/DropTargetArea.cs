namespace UiPath.Studio.Contracts.Desktop.Trees
{
    /// <summary>
    /// The part of a tree node that a drop lands on, as the tree view tells its view model.
    /// </summary>
    public enum DropTargetArea
    {
    }
}
