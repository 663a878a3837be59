/*
 * Runs one remote packaging job. A handler is built from base64 JSON job arguments through a
 * service registry. It then checks the options, picks a protocol version and resolves the
 * Orchestrator URL. It hands the completed options to the project setup service and the
 * access-token provider, and only then lets the proxy client run the pack. Every outcome,
 * including caught exceptions, becomes a PackJobResult. Cleanup and writing the job result sit
 * after the try block, so they follow success, setup failure and caught exceptions alike.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Extensions.DependencyInjection;

using UiPath.RemoteAgent.Analytics.Models;
using UiPath.RemoteAgent.Analytics.Services;
using UiPath.RemoteAgent.Packager.Analytics;
using UiPath.RemoteAgent.Packager.Models;

using UiPath.RemoteAgent.Services;

using UiPath.Executor.Debugger.Client.Services;
using UiPath.RemoteDebugging.Agent.Common;
using UiPath.RemoteDebugging.Agent.Services;
using IAgentProtocolVersionChecker = UiPath.RemoteDebugging.Agent.Services.IDebugProtocolVersionChecker;

using UiPath.Service.Api;

namespace UiPath.RemoteAgent.Packager.Services;

internal class PackagerCommandHandler : IAgentCommandHandler
{
    private readonly PackagerOptions _options;
    private readonly IPackagerProxyClient _packagerClient;
    private readonly IAgentProtocolVersionChecker _protocolVersionChecker;
    private readonly IPackagerWebProjectSetupService _projectSetupService;
    private readonly ITelemetryProvider _telemetryProvider;
    private readonly ISettingsOperations _settingsOperations;
    private readonly IAgentAccessTokenProvider _accessTokenProvider;
    private IAnalyticsContextProvider AnalyticsContextProvider => _telemetryProvider.ContextProvider;

    public PackagerCommandHandler(
        PackagerOptions options,
        IPackagerProxyClient packagerClient,
        IAgentProtocolVersionChecker protocolVersionChecker,
        IPackagerWebProjectSetupService projectSetupService,
        ITelemetryProvider telemetryProvider,
        ISettingsOperations settingsOperations,
        IAccessTokenProvider accessTokenProvider)
    {
        _options = options;
        _packagerClient = packagerClient;
        _protocolVersionChecker = protocolVersionChecker;
        _projectSetupService = projectSetupService;
        _telemetryProvider = telemetryProvider;
        _settingsOperations = settingsOperations;
        // The cast yields null when the injected provider does not implement
        // IAgentAccessTokenProvider; SetupAsync then skips passing the master job id through its
        // null-conditional call.
        _accessTokenProvider = accessTokenProvider as IAgentAccessTokenProvider;
    }

    /// <summary>
    /// Returns null instead of throwing when the arguments cannot be decoded or deserialized, after
    /// tracing the exception, so callers must treat null as no handler.
    /// </summary>
    public static IAgentCommandHandler Create(string jobArgs, Guid jobId)
    {
        try
        {
            var options = Shared.JsonParser.DeserializeFromBase64<PackagerOptions>(jobArgs);
            // The job id supplied by the caller overwrites whatever MasterJobId the arguments
            // carried.
            options.MasterJobId = jobId;
            return Create(options);
        }
        catch (Exception e)
        {
            Shared.ExceptionMethods.Trace(e);
            return null;
        }
    }

    public static IAgentCommandHandler Create(PackagerOptions options)
    {
        // Null options or an empty Command also give null, before any services are registered.
        if (string.IsNullOrEmpty(options?.Command))
            return null;

        // Builds a service provider from these options and resolves the handler with its
        // dependencies from it; a missing registration throws rather than returning null.
        return ServiceRegistry.RegisterPackagerServices(options).serviceProvider.GetRequiredService<PackagerCommandHandler>();
    }

    public async Task<int> ExecuteAsync()
    {
        // Options go into the analytics context first, so events fired later in the run carry
        // them.
        AnalyticsContextProvider.WithPackagerOptions(_options);

        // The scope variable is used again at the end, where the result is attached to it before
        // disposal.
        using var _ = new TelemetryOperationScope("Pack.All", _telemetryProvider);
        var result = PackJobResult.SuccessResult;

        try
        {
            LogConfigurator.ConfigureConsoleLogging(false);
            MinimizeHelper.Minimize();

            Trace.TraceInformation("RemotePackagerAgent started");

            // Packing runs only when setup succeeds; a failed setup result is reported as it is,
            // without calling the proxy client.
            result = await SetupAsync();
            if (result.Success)
            {
                result = await _packagerClient.ExecuteAsync(_options);
            }

            Trace.TraceInformation($"RemotePackagerAgent finished with exitCode {result.ErrorCode} - {result.Message}");
            AnalyticsContextProvider.WitResult(result);

            _telemetryProvider.FireEvent(result.Exception);
        }
        catch (Exception e)
        {
            Shared.ExceptionMethods.Trace(e);

            _telemetryProvider.FireEvent(e);
            // Any exception from logging setup, SetupAsync or packing becomes an
            // ErrorCode.Exception result, so cleanup and the result write below still run.
            result = new PackJobResult(ErrorCode.Exception, e);
        }

        // The downloaded project's folder goes as the job ends, whatever its result.
        _projectSetupService.Cleanup();
        // Exceptions from writing the result are not caught here and leave the method.
        await _packagerClient.WriteJobResultAsync(result);

        return result.WithinTelemetryScope(_).ErrorCode;
    }

    /// <summary>
    /// Checks run in order and the first failure returns its result: missing project id, then no
    /// supported versions, then no compatible version. Only after all pass are the Orchestrator URL
    /// fetched and the dependent services configured.
    /// </summary>
    private async Task<PackJobResult> SetupAsync()
    {
        if (string.IsNullOrWhiteSpace(_options.ProjectId))
        {
            return PackJobResult.ProjectIdNotDefined;
        }

        if (_options.SupportedProtocolVersions == null || !_options.SupportedProtocolVersions.Any())
        {
            return PackJobResult.SupportedProtocolVersionsNotDefined;
        }

        // A null result from the checker means nothing in the job's list matches ProtocolVersions,
        // and setup stops with that list in the result.
        _options.ProtocolVersion = _protocolVersionChecker.GetCompatibleVersion(ProtocolVersions, _options.SupportedProtocolVersions);

        if (_options.ProtocolVersion is null)
        {
            return PackJobResult.IncompatibleProtocolVersions(_options.SupportedProtocolVersions);
        }

        AnalyticsContextProvider.WithProtocolVersion(_options.ProtocolVersion);

        var uri = await _settingsOperations.GetOrchestratorUrl();
        // SetupUrl runs before SetOptions below, so the setup service is given options that
        // already carry the Orchestrator URL.
        _options.SetupUrl(uri);

        _projectSetupService.SetOptions(_options);
        _accessTokenProvider?.SetMasterJobId(_options.MasterJobId);

        return PackJobResult.SuccessResult;
    }

    /// <summary>
    /// The only protocol version this agent offers to the version checker.
    /// </summary>
    private static readonly string[] ProtocolVersions = { "1.0" };
}
