namespace UiPath.Studio.ObjectBrowser.NodeModels
{
    /// <summary>
    /// A content node of an object (a leaf of the object tree), named after the content kind.
    /// </summary>
    public interface IContentModel : INodeModel
    {
    }
}
