/*
 * Describes a disposable unit of telemetry work with a settable name, an optional success flag,
 * and metric and property maps.
 */
using System;
using System.Collections.Generic;
using Microsoft.ApplicationInsights.DataContracts;

namespace UiPath.Platform.Telemetry.AppInsights
{
    public interface ITelemetryOperation : IDisposable
    {
        string Name { get; set; }
        bool? Success { get; set; }
        IDictionary<string, double> Metrics { get; }
        IDictionary<string, string> Properties { get; }
    }
}
