/*
 * Named string properties and numeric metrics that travel with tracked telemetry items.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UiPath.Platform.Telemetry.Abstractions
{
    [Guid("C5DB49B1-E850-408D-82A3-0D9BBD8A851E")]
    public interface ITelemetryContext
    {
        IDictionary<string, string> Properties { get; }
        IDictionary<string, double> Metrics { get; }
    }
}
