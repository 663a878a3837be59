/*
 * Adds a cancellable asynchronous bucket-creation call, yielding a long, to the orchestrator
 * bucket service.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.SignalR.Services;

namespace UiPath.Studio.Plugin.Workflow.Execution.Signalr.Services;

public interface IStudioOrchestratorBucketService : IOrchestratorBucketService
{
    Task<long> CreateBucket(CancellationToken cancellationToken);
}
