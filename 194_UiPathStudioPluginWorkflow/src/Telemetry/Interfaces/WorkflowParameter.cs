namespace UiPath.Studio.Plugin.Workflow.Telemetry.Interfaces;

public class WorkflowParameter
{
}
