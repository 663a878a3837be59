/*
 * Lock event data for one local project; the lock result and any exception are set after
 * construction, and IsLocked stays null without a lock result.
 */
using System;

namespace UiPath.Studio.WebProjects.Models
{
    public sealed class WebProjectLockEventArgs : EventArgs
    {
        public WebProjectLockEventArgs(string localProjectPath)
        {
            LocalProjectPath = localProjectPath;
        }

        public string LocalProjectPath { get; }
        public ProjectLockDto ProjectLock { get; set; }
        public Exception Exception { get; set; }
        public bool? IsLocked => ProjectLock?.Success;
    }
}
