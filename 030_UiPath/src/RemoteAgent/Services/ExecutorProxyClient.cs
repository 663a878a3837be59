using System.Diagnostics;
using System.Globalization;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.RemoteAgent.Packager.Models;
using UiPath.RemoteAgent.Packager.Services;
using UiPath.Shared;
using LocalizationResources = UiPath.RemoteDebugging.Agent.LocalizationResources;

namespace UiPath.RemoteAgent.Services;

/// <summary>
/// An agent's side of the executor that runs its job: the cancellation of the job's start, the
/// job's project set up and cleaned up, the executor stopped, the culture of the agent's texts,
/// and the job's result written for the robot that started the agent.
/// </summary>
public class ExecutorProxyClient : IDisposable
{
    private readonly IPackagerExecutorProxy _executor;
    private readonly IPackagerWebProjectSetupService _projectSetupService;
    private CancellationTokenSource _startCancellationTokenSource;

    public ExecutorProxyClient(IPackagerExecutorProxy executor, IPackagerWebProjectSetupService projectSetupService)
    {
        _executor = executor;
        _projectSetupService = projectSetupService;
    }

    protected CancellationToken StartCancellationToken => _startCancellationTokenSource.Token;

    public Task WriteJobResultAsync(PackJobResult result) => new RobotPackagerLogger().LogResultAsync(result);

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
                _startCancellationTokenSource?.Cancel();
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }
    }

    /// <summary>A new start's token; the previous start's is cancelled.</summary>
    protected void GenerateCancellationToken()
    {
        _startCancellationTokenSource?.Cancel();
        _startCancellationTokenSource = new CancellationTokenSource();
    }

    protected static void SetCulture(string culture)
    {
        try
        {
            LocalizationResources.strings.Culture = CultureInfo.GetCultureInfo(culture);
        }
        catch
        {
            Trace.TraceWarning("Unable to set culture : " + (culture ?? "null"));
        }
    }

    protected async Task SetupProjectAsync(IExecutionStartOptions startOptions)
    {
        await _projectSetupService.SetupAsync(startOptions, StartCancellationToken);
        StartCancellationToken.ThrowIfCancellationRequested();
    }

    protected async Task StopExecutorAsync(Exception ex = null)
    {
        if (ex != null)
        {
            Trace.TraceWarning("Execution stopping due to " + ex.Message);
        }

        _startCancellationTokenSource?.Cancel();
        await _executor.StopAsync();
    }
}
