using System;
using System.Diagnostics;
using System.Threading.Tasks;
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

        protected OneWayShellEndpointBase(IProjectProcessController processController)
        {
            _processController = processController;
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
