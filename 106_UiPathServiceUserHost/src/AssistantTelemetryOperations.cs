/*
 * Forwards assistant telemetry events to a client that each instance creates once under the
 * assistant application name. It reports whether telemetry is enabled by reading shared
 * configuration.
 */
using System.Threading.Tasks;
using TelemetryClient;
using UiPath.Service.Api;
using UiPath.Service.Core.Utils;
using UiPath.Shared.Configuration;

namespace UiPath.Service.UserHost;

public sealed class AssistantTelemetryOperations : IAssistantTelemetryOperations
{
    private readonly TelemetryClient.Contracts.ITelemetryClient _telemetryClient;

    public AssistantTelemetryOperations()
    {
        _telemetryClient = TelemetryHelpers.CreateTelemetryClient(TelemetryHelpers.AssistantApplicationName);
    }

    public Task<bool> IsTelemetryEnabled()
    {
        return Task.FromResult(SharedAppConfiguration.TelemetrySettings.IsEnabled);
    }

    public async Task TrackEvent(string eventName, string jsonPayload)
    {
        // The name and JSON payload are wrapped in a DynamicTelemetryEvent. The returned task
        // completes as soon as TrackEvent returns.
        _telemetryClient.TrackEvent(new DynamicTelemetryEvent(eventName, jsonPayload));
    }
}
