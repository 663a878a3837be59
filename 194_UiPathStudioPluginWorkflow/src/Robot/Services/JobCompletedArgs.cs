/*
 * Event data for a finished job: whether it was stopped, an optional error, and the id of a
 * suspension, where the default empty Guid means it was not suspended.
 */
using System;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Services;

namespace UiPath.Studio.Plugin.Workflow.Robot.Services
{
    public class JobCompletedArgs : EventArgs
    {
        public Guid SuspendedId { get; }
        public bool WasSuspended => SuspendedId != default;
        public bool WasStopped { get; private set; }
        public ErrorArgs Error { get; set; }

        /// <summary>
        /// Leaves WasStopped false, so this describes a job that completed or was suspended.
        /// </summary>
        public JobCompletedArgs(Guid suspendedId = default) => SuspendedId = suspendedId;

        public JobCompletedArgs(bool wasStopped, Guid suspendedId = default)
        {
            SuspendedId = suspendedId;
            WasStopped = wasStopped;
        }
    }
}
