using System;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Services.Interfaces
{
    /// <summary>
    /// Designer side of the designer monitor: says whether model changes are watched, and passes on the
    /// notices that the object references of a designer changed.
    /// </summary>
    public interface IDesignerMonitorDispatcher
    {
        bool IsMonitoringEnabled { get; }

        /// <summary>Raised with the designer's id when its object references changed.</summary>
        event Action<string> RefreshProjectObjectsChanged;

        void EnableMonitor(bool enable);

        void NotifyRefreshProjectObjectsChanged(string designerId);

        void NotifyRefreshProjectReferencesRequired(string workflowPath);
    }
}
