using System.Threading;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.RemoteAgent.Packager.Models;

namespace UiPath.RemoteAgent.Packager.Services;

/// <summary>
/// Runs a packaging job in the packing process and raises its start, log lines and completion.
/// </summary>
public interface IPackagerExecutorProxy
{
    event AsyncEventHandler<ExecutorNotification<ExecutionStartedArgs>> ExecutionStarted;
    event AsyncEventHandler<ExecutorNotification<LogReceivedArgs>> LogReceived;
    event AsyncEventHandler<ExecutorNotification<PackJobResult>> ExecutionCompleted;

    Task StartAsync(StartPackagerOptions startOptions, CancellationToken cancellationToken);

    Task StopAsync();
}

/// <summary>
/// The packager agent's link to its peer: runs the job it is given and hands back its result.
/// </summary>
public interface IPackagerProxyClient
{
    Task<PackJobResult> ExecuteAsync(PackagerOptions options);

    Task WriteJobResultAsync(PackJobResult result);
}
