using System;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// Raised when an item of the project changes.
    /// </summary>
    public class ProjectItemEventArgs : EventArgs
    {
    }
}
