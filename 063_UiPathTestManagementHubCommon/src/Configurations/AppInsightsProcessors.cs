/*
 * Flags enum of telemetry processors; each value is its own bit, so they combine, e.g. 1 | 32 =
 * 33.
 */
namespace UiPath.TestManagementHub.Common.Configurations;

using System;

[Flags]
public enum AppInsightsProcessors
{
    RequestFilter = 1,

    SqlDependencyFilter = 2,

    DependencyFilter = 4,

    TmhRequestFilter = 8,

    TraceFilter = 16,

    MaskPiiTelemetry = 32,
}
