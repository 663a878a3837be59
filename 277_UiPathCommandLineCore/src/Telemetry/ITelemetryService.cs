/*
 * TrackEvent records one event, and TrackOperation returns an IOperation handle; in both, name is
 * optional and defaults to null.
 */
using TelemetryClient.Contracts;
using UiPath.CommandLine.Core.Clients;
using UiPath.CommandLine.Core.Services;

namespace UiPath.CommandLine.Core.Telemetry;

public interface ITelemetryService : IServiceBase
{
    void TrackEvent<T>(T data, string name = null);
    IOperation TrackOperation<T>(T data, string name = null);

}
