namespace UiPath.Studio.Plugin.Workflow.Contracts.Analytics
{
    /// <summary>
    /// The autopilot feature that an AI request's analytics event belongs to.
    /// </summary>
    public enum AiRequestType
    {
        WorkflowFix,
        WorkflowFixSerializationTimeout,
        AutopilotCodeFix,
        DocumentationSearch
    }
}
