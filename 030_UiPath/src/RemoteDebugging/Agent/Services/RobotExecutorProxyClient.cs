/*
 * Base for clients that drive a robot executor for a remote debugger. It runs project setup under
 * a per-start cancellation source, cancels that source before stopping the executor, sets the
 * culture of localized messages, and cleans up the local project on dispose.
 * GenerateCancellationToken must run before SetupProjectAsync or StartCancellationToken, which
 * read the source without a null check.
 */
using System.Diagnostics;
using System.Globalization;
using LocalizationResources = UiPath.RemoteDebugging.Agent.LocalizationResources;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.RemoteDebugging.Agent.Common;
using UiPath.Shared;

namespace UiPath.RemoteDebugging.Agent.Services;

public class RobotExecutorProxyClient : IDisposable
{
    /// <summary>
    /// Each new start cancels the previous source before creating a new one.
    /// </summary>
    private CancellationTokenSource? _startCancellationTokenSource;

    protected readonly IRobotExecutorProxy _executor;
    protected readonly IProjectSetupService _projectSetupService;
    protected readonly IDebugDataAdapter _dataAdapter;

    public RobotExecutorProxyClient(
        IRobotExecutorProxy executor,
        IProjectSetupService projectSetupService,
        IDebugDataAdapter dataAdapter)
    {
        _executor = executor;
        _projectSetupService = projectSetupService;
        _dataAdapter = dataAdapter;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                _projectSetupService.Cleanup();
                // Cancelling here stops any setup still running when the client is disposed.
                ClearCancellationTokenSource();
            }
            catch (Exception ex)
            {
                // Errors from cleanup are traced instead of thrown, so these steps cannot make
                // Dispose throw.
                ex.Trace();
            }
        }
    }

    protected async Task StopExecutorAsync(Exception? ex = null)
    {
        if (ex != null)
        {
            Trace.TraceWarning("Execution stopping due to " + ex.Message);
        }

        // Cancels first, so a setup still in flight stops before the executor is told to stop.
        ClearCancellationTokenSource();
        await _executor.StopAsync();
    }

    protected async Task SetupProjectAsync(ExecutionStartOptionsSlim startOptions, IProjectDownloadService? downloadService = null)
    {
        await _projectSetupService.SetupAsync(startOptions, downloadService, _startCancellationTokenSource!.Token);
        // Setup can finish without noticing a late cancel; this check turns that case into an
        // OperationCanceledException.
        _startCancellationTokenSource.Token.ThrowIfCancellationRequested();
    }

    protected static void SetCulture(string culture)
    {
        try
        {
            // A null or unknown culture name throws, and the previous culture stays in place.
            LocalizationResources.strings.Culture = CultureInfo.GetCultureInfo(culture);
        }
        catch
        {
            Trace.TraceWarning("Unable to set culture : " + (culture ?? "null"));
        }
    }

    protected void GenerateCancellationToken()
    {
        ClearCancellationTokenSource();
        _startCancellationTokenSource = new CancellationTokenSource();
    }

    protected void ClearCancellationTokenSource()
    {
        // Only cancels: the source stays set, so IsCancellationRequested keeps returning true
        // until a new source is generated.
        _startCancellationTokenSource?.Cancel();
    }

    protected bool IsCancellationRequested()
    {
        return _startCancellationTokenSource?.IsCancellationRequested ?? false;
    }

    protected CancellationToken StartCancellationToken => _startCancellationTokenSource!.Token;
}
