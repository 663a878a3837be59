/*
 * Carries the day whose business metrics a scheduled telemetry task gathers.
 */
using System;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.BusinessTelemetry.Scheduler;
public sealed class BusinessTelemetryBackgroundTaskArgs
{
    public DateTime MetricsDate { get; set; }
}
