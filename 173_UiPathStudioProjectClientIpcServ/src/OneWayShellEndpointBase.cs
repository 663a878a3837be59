using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Project.Client.Ipc.Services
{
    /// <summary>
    /// Base of a shell endpoint that calls into the project process's endpoint of type
    /// TProjectEndpoint; a failed call is traced under its name and rethrown.
    /// </summary>
    public abstract class OneWayShellEndpointBase<TProjectEndpoint> where TProjectEndpoint : class
    {
        private readonly IProjectProcessController _processController;
        private readonly IpcCancellationTokenService _cancellationTokenService = new IpcCancellationTokenService();

        protected OneWayShellEndpointBase(IProjectProcessController processController)
        {
            _processController = processController;
        }

        /// <summary>
        /// Runs once the project process's endpoint is connected (the process controller's connection calls it); a
        /// shell endpoint pushes its first state to the project process here. Nothing by default.
        /// </summary>
        protected virtual Task OnAfterConnectToInnerService() => Task.CompletedTask;

        /// <summary>
        /// A token that crosses to the project process: cancelling <paramref name="cancellationToken"/> asks the project
        /// endpoint (when it can cancel) to cancel the work given the token; disposing the result ends that.
        /// </summary>
        protected IpcCancellationTokenRegistration WrapToken(CancellationToken cancellationToken)
        {
            return _cancellationTokenService.Create(cancellationToken, () => _processController.GetService<TProjectEndpoint>() as IIpcCancelable);
        }

        /// <summary>
        /// Runs the call on the project process's endpoint.
        /// </summary>
        protected async Task RemoteExecute(Func<TProjectEndpoint, Task> call, string callName = null)
        {
            try
            {
                await call(_processController.GetService<TProjectEndpoint>());
            }
            catch (Exception e)
            {
                Trace.TraceError($"{typeof(TProjectEndpoint).Name}.{callName}: {e}");
                throw;
            }
        }

        /// <summary>
        /// Runs the call on the project process's endpoint and gives its answer.
        /// </summary>
        protected async Task<TResult> RemoteExecute<TResult>(Func<TProjectEndpoint, Task<TResult>> call, string callName = null)
        {
            try
            {
                return await call(_processController.GetService<TProjectEndpoint>());
            }
            catch (Exception e)
            {
                Trace.TraceError($"{typeof(TProjectEndpoint).Name}.{callName}: {e}");
                throw;
            }
        }
    }
}
