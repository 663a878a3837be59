/*
 * Creates HTTP dependency telemetry processors for the Application Insights chain. The factory
 * passes its single configuration object, along with the next processor, to each processor it
 * builds, so they all share one settings instance. The processor reads these settings only through
 * the explicit interface members Duration and ExcludedUris.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ApplicationInsights.AspNetCore;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using UiPath.Platform.Telemetry.AppInsights.TelemetryProcessors;

namespace UiPath.IdentityServer.Application.ApplicationInsights;

public class HttpDependencyTelemetryProcessorFactory : ITelemetryProcessorFactory
{
    private readonly IHttpDependencyTelemetryConfiguration _configuration;

    public HttpDependencyTelemetryProcessorFactory(IHttpDependencyTelemetryConfiguration configuration)
    {
        _configuration = configuration;
    }

    public ITelemetryProcessor Create(ITelemetryProcessor nextProcessor)
    {
        return new HttpDependencyTelemetryProcessor(nextProcessor, _configuration);
    }
}

public class HttpDependencyTelemetryConfiguration : IHttpDependencyTelemetryConfiguration
{
    public TimeSpan? DurationThresholdMSecs { get; set; }
    /// <summary>
    /// Empty by default, so ExcludedUris returns no entries instead of null when none are
    /// configured.
    /// </summary>
    public IEnumerable<string> UrisToLogUnconditionally { get; set; } = Enumerable.Empty<string>();
    TimeSpan? IHttpDependencyTelemetryConfiguration.Duration => DurationThresholdMSecs;
    IEnumerable<string> IHttpDependencyTelemetryConfiguration.ExcludedUris => UrisToLogUnconditionally;
}
