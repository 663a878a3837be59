// Stand-in for the activities contracts: the runtime that the robot hands to activities as a workflow
// extension, with the telemetry proxy that carries serialized telemetry to the studio. The robot
// implements them; nothing here does.
namespace UiPath.Activities.Contracts
{
    public interface IWorkflowRuntime
    {
        ITelemetryProxy TelemetryProxy { get; }
    }

    public interface ITelemetryProxy
    {
        void Send(string serializedTelemetry);
    }

    /// <summary>The workflow executor extensions of the runtime, which generated coded-workflow services
    /// import; the robot provides them.</summary>
    public static class WorflowExecutorExtensions
    {
    }
}
