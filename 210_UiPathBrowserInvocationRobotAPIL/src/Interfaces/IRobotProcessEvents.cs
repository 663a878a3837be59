/*
 * Exposes the event raised when a tracked job's status changes.
 */
using System;
using UiPath.Robot.Api;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.Interfaces
{
    public interface IRobotProcessEvents
    {
        event EventHandler<JobStatusChangedArgs> OnStatusChange;
    }
}
