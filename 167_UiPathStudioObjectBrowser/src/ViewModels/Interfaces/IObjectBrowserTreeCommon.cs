namespace UiPath.Studio.ObjectBrowser.ViewModels.Interfaces
{
    /// <summary>
    /// What the object browser's main view model asks of each of its trees (objects and project references).
    /// </summary>
    public interface IObjectBrowserTreeCommon
    {
        /// <summary>Drops the loaded nodes (the project closed or the tree is rebuilt).</summary>
        void Reset();

        /// <summary>The project changed: the tree reloads now, or when it is next shown.</summary>
        void HandleProjectRefresh();

        void NotifyUiVisibilityChanged(bool isVisible);
    }
}
