/*
 * Runs a packaging job in a separate executable that it starts as a child process and talks to
 * over a named pipe, taking the job through analyze, pack and publish steps that each produce a
 * PackJobResult. StartAsync starts the process, connects, signals the start and runs analysis;
 * pack and publish run only if analysis succeeds, and the job then stops with the last result. The
 * _remoteProxy field is shared state: ConnectAsync sets it, and ClearRemoteProxy clears it on
 * every stop, including when the pipe connection closes. Log messages from the child arrive
 * through the callback interface and are mapped to the program's log levels.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using Microsoft.Extensions.Logging;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.ProjectPackager.IpcContracts;
using UiPath.ProjectPackager.IpcContracts.Publish;
using UiPath.RemoteAgent.Analytics.Models;
using UiPath.RemoteAgent.Analytics.Services;
using UiPath.RemoteAgent.Packager.Models;
using UiPath.Robot.Api.Shared;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using FileSys = System.IO.Abstractions;

namespace UiPath.RemoteAgent.Packager.Services;

public class PackagerExecutorIpcProxy : PackagerExecutorProxy, IPackagerIpcCallback, IPackagerExecutorProxy, IJobExecutor<PackJobResult>, IExecutorLogger
{
    private readonly ITelemetryProvider _telemetryProvider;
    /// <summary>
    /// Given to the pipe client as its request timeout in ConnectAsync, so it covers each analyze,
    /// pack or publish call.
    /// </summary>
    private readonly TimeSpan _requestTimeout = TimeSpan.FromMinutes(15);
    /// <summary>
    /// A new GUID per instance gives each proxy its own pipe name; the child gets the same name on
    /// its command line and ConnectAsync connects to it.
    /// </summary>
    private readonly string _endpointName = PipeUtils.GetPipeName("UiPathPackingingAgent_" + Guid.NewGuid());
    /// <summary>
    /// It is non-null only between ConnectAsync and ClearRemoteProxy. StartAsync treats non-null as
    /// a job in progress, and StopAsync() treats null as nothing to stop. The proxy is disposed in
    /// ClearRemoteProxy.
    /// </summary>
    [SuppressMessage("Reliability", "CA2213: Disposable fields should be disposed.")]
    private IPackagerIpcService _remoteProxy;

    public PackagerExecutorIpcProxy(IGovernancePolicyService governancePolicyService, ITelemetryProvider telemetryProvider, FileSys.IFileSystem fileSystem)
        : base(governancePolicyService, fileSystem)
    {
        _telemetryProvider = telemetryProvider;
    }

    public override async Task StartAsync(StartPackagerOptions startOptions, CancellationToken cancellationToken)
    {
        if (_remoteProxy != null)
        {
            throw new InvalidOperationException("Another pack operation is in progress");
        }

        try
        {
            // This side builds a pipe client, so the child started here must host the pipe that
            // ConnectAsync then connects to.
            var startInfo = await CreateStartInfoAsync(startOptions);
            Process.Start(startInfo);

            await ConnectAsync();
            await OnExecutionStarted();

            // A skipped analysis returns SuccessResult, so packing still runs when ShouldAnalyze
            // is false.
            var result = await AnalyzeProject(startOptions, cancellationToken);
            if (result.Success)
            {
                result = await PackAndPublish(startOptions, cancellationToken);
            }

            await this.StopAsync(result);
        }
        catch (Exception e)
        {
            // Any exception from start-up or a step becomes a result with code 111 and the
            // exception, and the job is still stopped through the same path.
            var result = new PackJobResult(111, e);
            await this.StopAsync(result);
        }
    }

    /// <summary>
    /// When ShouldPublish is false, nothing is packed either and the job succeeds. Otherwise the
    /// pack error code is wrapped in a result, and publishing runs only if that result reports
    /// success.
    /// </summary>
    private async Task<PackJobResult> PackAndPublish(StartPackagerOptions startOptions, CancellationToken cancellationToken)
    {
        if (!startOptions.ShouldPublish)
        {
            return PackJobResult.SuccessResult;
        }

        var packResult = await PackProject(startOptions, cancellationToken);
        var result = new PackJobResult(packResult.ErrorCode, null);

        return result.Success
            ? await PublishProject(startOptions, packResult, cancellationToken)
            : result;
    }

    /// <summary>
    /// Success needs Succeeded from the child and no analyzer message at Error level, so warnings
    /// alone never fail it. A null message list counts as no errors, because null?.Any(...) != true
    /// is true.
    /// </summary>
    private async Task<PackJobResult> AnalyzeProject(StartPackagerOptions startOptions, CancellationToken cancellationToken)
    {
        if (!startOptions.ShouldAnalyze)
        {
            return PackJobResult.SuccessResult;
        }

        var policyPath = string.Empty;
        using var scope = new TelemetryOperationScope("Pack.Analyze", _telemetryProvider);

        try
        {
            // If the policy file can't be produced, analysis ends with code 121 before anything is
            // sent to the child.
            policyPath = await GeneratePolicyFileAsync(startOptions, cancellationToken);
        }
        catch (Exception e)
        {
            return new PackJobResult(121, e);
        }

        var analyzeArgs = startOptions.AsAnalyzeIpcArgs(policyPath);
        var analyzeResult = await _remoteProxy.AnalyzeProject(analyzeArgs, cancellationToken);
        if (analyzeResult.Succeeded && analyzeResult.AnalyzerMessages?.Any(a => a.Level == TraceLevel.Error) != true)
        {
            return PackJobResult.SuccessResult.WithinTelemetryScope(scope);
        }

        // On failure, every analyzer message, warnings included, goes to the log, while the
        // returned result keeps only the Error-level messages.
        ForwardLogs(analyzeResult);
        return new PackJobResult(120, analyzeResult.ErrorMessage)
        {
            AnalyzerResults = analyzeResult.AnalyzerMessages?.Where(a => a.Level == TraceLevel.Error).ToArray()
        };
    }

    private async Task<PackJobResult> PublishProject(
        StartPackagerOptions startOptions, PackProjectIpcResult packResult,
        CancellationToken cancellationToken)
    {
        using var scope = new TelemetryOperationScope("Pack.Publish", _telemetryProvider);

        // Publishes exactly the packages that the pack step returned.
        var publishArgs = startOptions.AsPublishIpcArgs(packResult.Packages);
        var publishResult = await _remoteProxy.PublishProject(publishArgs, cancellationToken);
        if (publishResult.Succeeded)
        {
            // Code 0, with the published package ids and versions as the message; see
            // FormatPublishOutput.
            return new PackJobResult(0, FormatPublishOutput(publishResult))
            {
                Packages = publishResult.Packages
            }.WithinTelemetryScope(scope);
        }

        return new PackJobResult(130, publishResult.ErrorMessage);
    }

    private async Task<PackProjectIpcResult> PackProject(StartPackagerOptions startOptions, CancellationToken cancellationToken)
    {
        using var scope = new TelemetryOperationScope("Pack.Pack", _telemetryProvider);

        var packArgs = startOptions.AsPackProjectIpcArgs();
        var packResult = await _remoteProxy.PackProject(packArgs, cancellationToken);
        // The pack scope's success is set directly from the child's error code: 0 means success.
        scope.Success = packResult.ErrorCode == 0;

        return packResult;
    }

    /// <summary>
    /// Returns early when no job is connected, so a stop before ConnectAsync or after
    /// ClearRemoteProxy doesn't reach the base class.
    /// </summary>
    public override async Task StopAsync()
    {
        if (_remoteProxy == null) return;
        await base.StopAsync();
    }

    /// <summary>
    /// This overload is used on normal end, on exceptions and on connection loss, and it clears the
    /// proxy before the base class gets the result.
    /// </summary>
    protected override Task StopAsync(PackJobResult jobResult)
    {
        ClearRemoteProxy();
        return base.StopAsync(jobResult);
    }

    protected override string PackagerExecutableName => "UiPath.Studio.ProjectPackager";

    protected override string ExecutableFilePath => GetPackagerPath();

    /// <summary>
    /// Combines the base directory with the bare name, so no file extension is added.
    /// </summary>
    protected override string GetPackagerPath() => Path.Combine(AppContext.BaseDirectory, PackagerExecutableName);

    protected override string GetPackagerArgs(StartPackagerOptions args) => PreparePackArgs(args).ToString();

    /// <summary>
    /// The returned string starts with a space, and the remaining options follow the endpoint.
    /// </summary>
    protected override StringBuilder PreparePackArgs(StartPackagerOptions args)
    {
        var builder = new StringBuilder();

        // keep this endpoint as the first argument of the command
        builder.Append($" start-ipc --endpoint {_endpointName} --language {args.Culture} --logLevel {args.RobotLogLevel}");

        return builder;
    }

    private async Task ConnectAsync()
    {
        // This instance is the callback target, so the child's OnLogMessage calls land here.
        _remoteProxy = new NamedPipeClientBuilder<IPackagerIpcService, IPackagerIpcCallback>(_endpointName, IpcHelpers.BasicIpcServiceProvider())
            .CallbackInstance(this)
            .RequestTimeout(_requestTimeout)
            .Build();

        // The handshake is the first call over the pipe. Any failure here throws into StartAsync's
        // catch.
        await _remoteProxy.Handshake(new Message<HandshakeArgs>(null));

        // Closed is watched only when the proxy is an IpcProxy with a connection, and it is
        // subscribed after the handshake.
        var connection = (_remoteProxy as IpcProxy)?.Connection;
        if (connection != null)
        {
            connection.Closed += Connection_Closed;
        }
    }

    /// <summary>
    /// Closed is unsubscribed before Shutdown, so closing the connection during shutdown can't
    /// trigger Connection_Closed and a second stop. Dispose runs even if Shutdown throws, and any
    /// exception is traced and not rethrown.
    /// </summary>
    private void ClearRemoteProxy()
    {
        try
        {
            // Cleared first, so later starts never see a job in progress.
            var remoteProxy = _remoteProxy;
            _remoteProxy = null;
            if (remoteProxy is not IpcProxy proxy) return;

            if (proxy.Connection != null)
            {
                proxy.Connection.Closed -= Connection_Closed;
            }

            try
            {
                remoteProxy.Shutdown();
            }
            finally
            {
                proxy.Dispose();
            }
        }
        catch (Exception ex)
        {
            ex.Trace();
        }
    }

    /// <summary>
    /// Raised when the pipe connection closes during a job, and it stops the job with code 114.
    /// </summary>
    private async void Connection_Closed(object sender, EventArgs e)
    {
        var result = new PackJobResult(114, null);
        await StopAsync(result);
    }

    /// <summary>
    /// Called by the child over the callback interface; a message without a level is logged as
    /// Information.
    /// </summary>
    public Task OnLogMessage(string logMessage, LogLevel logLevel = LogLevel.Information)
    {
        var level = ToLogLevel(logLevel);
        return OnLog(logMessage, level);
    }

    /// <summary>
    /// Levels not listed, such as Trace and None, fall back to Debug.
    /// </summary>
    private static UiPath.Models.LogLevel ToLogLevel(LogLevel level) => level switch
    {
        LogLevel.Debug => UiPath.Models.LogLevel.Debug,
        LogLevel.Information => UiPath.Models.LogLevel.Info,
        LogLevel.Warning => UiPath.Models.LogLevel.Warn,
        LogLevel.Error => UiPath.Models.LogLevel.Error,
        LogLevel.Critical => UiPath.Models.LogLevel.Fatal,
        _ => UiPath.Models.LogLevel.Debug
    };

    /// <summary>
    /// TraceLevel has exactly these five values, so the Trace fallback only covers casts of other
    /// numbers.
    /// </summary>
    private static UiPath.Models.LogLevel ToLogLevel(TraceLevel level) => level switch
    {
        TraceLevel.Verbose => UiPath.Models.LogLevel.Trace,
        TraceLevel.Info => UiPath.Models.LogLevel.Info,
        TraceLevel.Warning => UiPath.Models.LogLevel.Warn,
        TraceLevel.Error => UiPath.Models.LogLevel.Error,
        TraceLevel.Off => UiPath.Models.LogLevel.Off,
        _ => UiPath.Models.LogLevel.Trace
    };

    /// <summary>
    /// Each analyzer message is logged with its TraceLevel mapped through ToLogLevel.
    /// </summary>
    private async void ForwardLogs(AnalyzeProjectIpcResult analyzeResult)
    {
        if (analyzeResult.AnalyzerMessages == null) return;
        await analyzeResult.AnalyzerMessages.ForEachAsync(async m => await OnLog(m.Message, ToLogLevel(m.Level)));
    }

    /// <summary>
    /// Output is a bracket line, one line per package, then a closing bracket. For package id A and
    /// version 1.0.0 the middle line is {"Id": "A", "Version": "1.0.0"}, and an empty package list
    /// yields only the two bracket lines.
    /// </summary>
    internal static string FormatPublishOutput(PublishIpcResult publishResult)
    {
        var builder = new StringBuilder();
        builder.AppendLine("[");
        foreach (var package in publishResult.Packages)
        {
            builder.AppendLine($$"""{"Id": "{{package.PackageId}}", "Version": "{{package.PackageVersion}}"}""");
        }

        builder.AppendLine("]");
        return builder.ToString();
    }
}
