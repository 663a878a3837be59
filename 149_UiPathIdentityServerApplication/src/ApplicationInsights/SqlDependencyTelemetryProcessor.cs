/*
 * Builds SQL dependency telemetry processors for the Application Insights chain, giving each one
 * the next processor and the factory's single configuration. That configuration carries only a
 * nullable duration threshold.
 */
using System;
using Microsoft.ApplicationInsights.AspNetCore;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using UiPath.Platform.Telemetry.AppInsights.TelemetryProcessors;

namespace UiPath.IdentityServer.Application.ApplicationInsights;

public class SqlDependencyTelemetryProcessorFactory : ITelemetryProcessorFactory
{
    private readonly ISqlDependencyTelemetryConfiguration _configuration;

    public SqlDependencyTelemetryProcessorFactory(ISqlDependencyTelemetryConfiguration configuration)
    {
        _configuration = configuration;
    }

    public ITelemetryProcessor Create(ITelemetryProcessor nextProcessor)
    {
        return new SqlDependencyTelemetryProcessor(nextProcessor, _configuration);
    }
}

public class SqlDependencyTelemetryConfiguration : ISqlDependencyTelemetryConfiguration
{
    public TimeSpan? DurationThresholdMSecs { get; set; }
    /// <summary>
    /// Maps the settable property onto the interface's Duration without conversion, so an unset
    /// threshold passes through as null.
    /// </summary>
    TimeSpan? ISqlDependencyTelemetryConfiguration.Duration => DurationThresholdMSecs;
}
