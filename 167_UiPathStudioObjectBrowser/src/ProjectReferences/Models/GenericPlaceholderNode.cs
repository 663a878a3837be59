namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Models
{
    /// <summary>
    /// A node that only shows a text (loading, no activity with references).
    /// </summary>
    public class GenericPlaceholderNode : ProjectReferenceModelBase
    {
        public GenericPlaceholderNode(string text)
        {
            Name = text;
        }
    }
}
