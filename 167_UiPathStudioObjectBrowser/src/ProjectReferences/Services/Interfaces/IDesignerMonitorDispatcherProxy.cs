namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Services.Interfaces
{
    /// <summary>
    /// Shell side of the designer monitor: the project references tree's end of the notices.
    /// </summary>
    public interface IDesignerMonitorDispatcherProxy
    {
        void NotifyRefreshProjectReferencesRequired(string workflowPath);
    }
}
