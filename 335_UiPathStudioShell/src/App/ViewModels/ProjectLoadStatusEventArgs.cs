using System;

namespace UiPath.Studio.App.ViewModels
{
    /// <summary>The status text of the studio's current busy work.</summary>
    public class ProjectLoadStatusEventArgs : EventArgs
    {
        public ProjectLoadStatusEventArgs(string status)
        {
            Status = status;
        }

        public string Status { get; }
    }
}
