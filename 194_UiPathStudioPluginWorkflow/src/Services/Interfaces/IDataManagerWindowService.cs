using System;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// Specifies methods available for the DataManager window
    /// </summary>
    public interface IDataManagerWindowService
    {
        /// <summary>
        /// Get <see cref="IUIElementAddInContract"/> instance of DataManager window.
        /// </summary>
        IUIElementAddInContract GetDataManagerWindow();

        /// <summary>
        /// Event raised when DataManagerWindow is closed.
        /// </summary>
        event EventHandler WindowClosed;

        /// <summary>
        /// Raises events after DataManager window is closed.
        /// </summary>
        void RaiseWindowClosed();
    }
}
