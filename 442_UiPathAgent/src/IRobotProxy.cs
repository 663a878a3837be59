/*
 * Extends the agent operations with events raised when a job completes or changes status, the
 * process list updates, or the robot status changes.
 */
using System;
using UiPath.Service.Api;

namespace UiPath.Agent
{
    public interface IRobotProxy : IAgentOperations
    {
        event Action<JobCompletedEventArgs> JobCompleted;

        event Action<JobStatusChangedEventArgs> JobStatusChanged;

        event Action<ProcessListUpdatedArgs> ProcessListUpdated;

        event Action<RobotStatusChangedEventArgs> RobotStatusChanged;
    }
}
