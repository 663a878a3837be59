namespace UiPath.TestManagementHub.Common.Configurations;

using System;

/// <summary>
/// These are bit values, so several processors can be combined; for example 1 | 32 = 33 enables
/// Request and MaskPii.
/// </summary>
[Flags]
public enum AppInsightsProcessors
{
    RequestProcessor = 1,

    SqlDependencyProcessor = 2,

    DependencyProcessor = 4,

    TmhRequestProcessor = 8,

    TmhTraceProcessor = 16,

    MaskPiiTelemetryProcessor = 32,
}
