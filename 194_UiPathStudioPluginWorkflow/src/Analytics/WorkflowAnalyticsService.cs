using UiPath.Studio.Analytics.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Analytics;

/// <summary>
/// Reports the plug-in's AI requests (generated expressions, workflows) to telemetry.
/// </summary>
internal interface IWorkflowAnalyticsService
{
    void TrackAiEvent(AiRequestType requestType, AiRequestStep step, string prompt, string result, string errorMessage);
}

/// <summary>
/// Sends one "AiRequest" event per reported step; the error message is empty when the step
/// succeeded.
/// </summary>
internal sealed class WorkflowAnalyticsService : IWorkflowAnalyticsService
{
    private readonly ITelemetryProvider _telemetryProvider;

    public WorkflowAnalyticsService(ITelemetryProvider telemetryProvider)
    {
        _telemetryProvider = telemetryProvider;
    }

    public void TrackAiEvent(AiRequestType requestType, AiRequestStep step, string prompt, string result, string errorMessage)
    {
        _telemetryProvider.FireEvent("AiRequest",
            ("RequestType", requestType.ToString()),
            ("Step", step.ToString()),
            ("Prompt", prompt),
            ("Result", result),
            ("ErrorMessage", errorMessage ?? string.Empty));
    }
}
