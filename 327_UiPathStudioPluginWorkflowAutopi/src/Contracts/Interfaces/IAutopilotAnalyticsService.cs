using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Contracts.Analytics.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;

/// <summary>
/// Tracks the steps of an autopilot request (requesting, displayed, accept, feedback) with the feature's own data.
/// </summary>
public interface IAutopilotAnalyticsService
{
    void TrackAiEvent(AiRequestData requestData, List<(string Name, object Value)> additionalData = null);
}
