using System;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Utils;

/// <summary>
/// How long the autopilot features wait for a service answer.
/// </summary>
public static class AutopilotClientConstants
{
    public static readonly TimeSpan DefaultRequestTimeout = TimeSpan.FromSeconds(60);
}
