/*
 * Hosted service that sends robot and assistant telemetry. Each tracking call stamps the caller's
 * data with orchestrator settings, installation id and connection type through WithContext. It
 * then wraps the data in a RobotTelemetryEvent or RobotTelemetryOperation and hands it to one of
 * two telemetry clients. The installation id and login-to-console default are read once in the
 * constructor; orchestrator settings and connection type are read again on every call.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using TelemetryClient.Contracts;
using UiPath.Service.Api;
using UiPath.Service.Core.Interfaces;
using UiPath.Service.Orchestrator.Interfaces;
using UiPath.Service.Settings;
using static UiPath.Service.Api.TelemetryHelpers;
using static UiPath.Service.Settings.IConnectionSettingsExtensions;
using static UiPath.Shared.Threading.TaskExtensions;

namespace UiPath.Service.Core.Telemetry;

public sealed class RobotTelemetryClient : IRobotTelemetryClient, IHostedService
{
    private readonly IOrchestratorState _orchestratorState;
    private readonly IConnectionSettings _connectionSettings;
    private readonly ITelemetryClient _robotTelemetry;
    private readonly ITelemetryClient _assistantTelemetry;
    private readonly string _installationId;
    private readonly bool _loginToConsoleDefault;

    public RobotTelemetryClient(
        IOrchestratorState orchestratorState,
        IRobotUpdateService robotUpdateService,
        IConnectionSettings connectionSettings,
        IRobotSettings robotSettings,
        ITelemetryClient robotTelemetry = default,
        ITelemetryClient assistantTelemetry = default)
    {
        // When no client is injected, a default one is created for the robot application name; the
        // assistant client on the next line follows the same rule.
        _robotTelemetry = robotTelemetry ?? CreateTelemetryClient(RobotApplicationName);
        _assistantTelemetry = assistantTelemetry ?? CreateTelemetryClient(AssistantApplicationName);
        _orchestratorState = orchestratorState;
        _installationId = robotUpdateService.InstallationId;
        _connectionSettings = connectionSettings;
        _loginToConsoleDefault = robotSettings.LoginToConsoleDefault;
    }

    async Task IHostedService.StartAsync(CancellationToken cancellationToken)
    {
        // Queues the start event on the thread pool without awaiting it, so host startup does not
        // wait for the event to be sent.
        _ = Task.Run(() =>
        {
            TrackEvent("RobotService.Start", new RobotServiceStartTelemetry(_loginToConsoleDefault));
        }).TraceError();
    }

    Task IHostedService.StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    public IOperation StartOperation(string operationName, RobotTelemetryBase telemetryData)
    {
        var operation = new RobotTelemetryOperation(
            operationName,
            telemetryData.WithContext(_orchestratorState.Settings, _installationId, _connectionSettings.GetConnectionType()));
        var telemetryOperation = _robotTelemetry.StartOperation(operation);
        // Starts marked as failed, so the operation reports success only if the caller sets
        // Success to true.
        telemetryOperation.Success = false;
        return telemetryOperation;
    }

    public void TrackEvent(string eventName, RobotTelemetryBase telemetryData)
    {
        // WithContext changes the passed object's Identity in place, so reusing one instance
        // across calls overwrites its earlier context.
        var telemetryEvent = new RobotTelemetryEvent(
            eventName,
            telemetryData.WithContext(_orchestratorState.Settings, _installationId, _connectionSettings.GetConnectionType()));
        _robotTelemetry.TrackEvent(telemetryEvent);
    }

    public void TrackAssistantEvent(string eventName, RobotTelemetryBase telemetryData)
    {
        var telemetryEvent = new RobotTelemetryEvent(
            eventName,
            telemetryData.WithContext(_orchestratorState.Settings, _installationId, _connectionSettings.GetConnectionType()));
        // Same event shape as TrackEvent, but sent through the assistant client.
        _assistantTelemetry.TrackEvent(telemetryEvent);
    }
}
