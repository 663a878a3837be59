namespace UiPath.Core.Activities.Design.ViewModels
{
    /// <summary>
    /// The texts that the object browser shows for the kinds of content an object holds; each
    /// activities package gives its own.
    /// </summary>
    public abstract class ObjectBrowserResources
    {
        public abstract string GetContentDisplayName(string contentName);
    }
}
