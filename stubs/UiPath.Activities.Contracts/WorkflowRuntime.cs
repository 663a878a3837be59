// Stand-in for the activities contracts: the runtime that the robot hands to activities as a workflow
// extension (its log, its settings and the telemetry proxy that carries serialized telemetry to the
// studio). The robot implements them; nothing here does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.Activities.Contracts.Telemetry;

namespace UiPath.Activities.Contracts.Telemetry
{
    /// <summary>Carries serialized telemetry from the activities to the studio.</summary>
    public interface ITelemetryProxy
    {
        void Send(string serializedTelemetry);
    }
}

namespace UiPath.Activities.Contracts
{
    public interface IWorkflowRuntime
    {
        ITelemetryProxy TelemetryProxy { get; }

        IRobotSettings RobotSettings { get; }

        /// <summary>Writes the message to the robot's log, for the given workflow instance.</summary>
        void Log(LogMessage message, Guid workflowInstanceId);

        /// <summary>Whether the robot offers the named feature (the Excel activities ask for
        /// "ExecutorCompletedCallbacks").</summary>
        bool HasFeature(string feature);

        /// <summary>Registers a callback that the robot calls once the executor has run the workflow.</summary>
        void AddExecutorCompletedCallback(Func<ExecutorCompletedCallbackParameters, Task> callback);
    }

    /// <summary>What the robot hands to an executor-completed callback.</summary>
    public class ExecutorCompletedCallbackParameters
    {
    }

    public interface IRobotSettings
    {
        /// <summary>The fields that the robot adds to each log message it writes.</summary>
        IDictionary<string, object> LogFields { get; }
    }

    public class LogMessage
    {
        public TraceEventType EventType { get; set; }

        /// <summary>False for the activities' own messages, true for the workflow's.</summary>
        public bool IsUserLog { get; set; }

        public string Message { get; set; }
    }

    /// <summary>The workflow executor extensions of the runtime, which generated coded-workflow services
    /// import; the robot provides them.</summary>
    public static class WorflowExecutorExtensions
    {
    }
}
