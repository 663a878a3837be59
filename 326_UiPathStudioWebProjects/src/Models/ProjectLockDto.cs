/*
 * Result of a project lock request: success flag, expiry, lock key and name, and last modification
 * time.
 */
using System;

namespace UiPath.Studio.WebProjects.Models
{
    public sealed class ProjectLockDto
    {
        public bool Success { get; set; }
        public DateTime LockExpirationDate { get; set; }
        public string LockKey { get; set; }
        public string LockName { get; set; }
        public DateTime LastModifiedTime { get; set; }
    }
}
