/*
 * Contract for listing robot processes, starting one as a tracked job, looking up a job by Id and
 * stopping running jobs.
 */
using System;
using System.Collections.Generic;
using UiPath.BrowserInvocation.RobotAPI.Listener.Model;
using UiPath.Robot.Api;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.Interfaces
{
    public interface IRobotProcess
    {
        IReadOnlyCollection<ProcessInfo> GetProcesses(GetProcessesParameters parameters = null);
        RobotJob StartProcess(ProcessInfo process, IDictionary<string, object> arguments = null);
        RobotJob GetJob(Guid jobId);
        void StopProcess(string processId);
    }
}
