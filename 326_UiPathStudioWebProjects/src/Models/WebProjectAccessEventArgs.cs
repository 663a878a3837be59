/*
 * Builds the access state of a web project from a Studio Web URL and optional lock event data.
 * With null lock data, only StudioWebUrl is set, and the other properties keep their defaults
 * (null or false).
 */
using System;

using UiPath.Studio.OnlineServices.Models;

namespace UiPath.Studio.WebProjects.Models
{
    public sealed class WebProjectAccessEventArgs : EventArgs
    {
        public WebProjectAccessEventArgs(string studioWebUrl, WebProjectLockEventArgs lockArgs)
        {
            StudioWebUrl = studioWebUrl;

            if (lockArgs == null)
                return;

            LocalProjectPath = lockArgs.LocalProjectPath;
            // The project counts as accessible only with a URL and when the lock exception is
            // neither a service-unavailable nor an unauthorized one.
            IsWebProjectAccessible = studioWebUrl != null && !lockArgs.Exception.IsServiceUnavailable() && !lockArgs.Exception.IsUnauthorized();
            Exception = lockArgs.Exception;
            IsLocked = lockArgs.IsLocked;

            LockName = lockArgs.ProjectLock?.LockName;
        }

        public string StudioWebUrl { get; }
        public string LocalProjectPath { get; }
        public Exception Exception { get; }
        public bool IsWebProjectAccessible { get; }
        public bool? IsLocked { get; }
        public string LockName { get; }
    }
}
