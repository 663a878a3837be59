namespace UiPath.Studio.Contracts.Desktop.Trees
{
    /// <summary>
    /// A tree view model told of drags that start on its nodes.
    /// </summary>
    public interface ITreeDragEvents
    {
    }
}
