/*
 * Supplies request telemetry processors for the Application Insights chain. The configuration
 * holds a duration threshold and a URI list, which the processor sees as Duration and Uris through
 * explicit interface members. The factory hands that one configuration, plus the next processor,
 * to each processor it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ApplicationInsights.AspNetCore;
using Microsoft.ApplicationInsights.Extensibility;
using UiPath.Platform.Telemetry.AppInsights.TelemetryProcessors;

namespace UiPath.IdentityServer.Application.ApplicationInsights;

public class RequestTelemetryConfiguration : IRequestTelemetryConfiguration
{
    public TimeSpan? DurationThresholdMSecs { get; set; }
    /// <summary>
    /// Defaults to an empty sequence, so Uris returns no entries instead of null when none are
    /// configured.
    /// </summary>
    public IEnumerable<string> UrisToExclude { get; set; } = Enumerable.Empty<string>();
    TimeSpan? IRequestTelemetryConfiguration.Duration => DurationThresholdMSecs;
    IEnumerable<string> IRequestTelemetryConfiguration.Uris => UrisToExclude;
}

public class RequestTelemetryProcessorFactory : ITelemetryProcessorFactory
{
    private readonly IRequestTelemetryConfiguration _configuration;

    public RequestTelemetryProcessorFactory(IRequestTelemetryConfiguration configuration)
    {
        _configuration = configuration;
    }
    public ITelemetryProcessor Create(ITelemetryProcessor nextProcessor)
    {
        return new RequestTelemetryProcessor(nextProcessor, _configuration);
    }
}
