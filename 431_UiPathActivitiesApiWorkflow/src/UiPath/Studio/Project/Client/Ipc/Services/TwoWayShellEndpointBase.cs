using System;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Project.Client.Ipc.Services
{
    /// <summary>
    /// Base of a shell endpoint that calls into the project process, whose endpoint of type
    /// TProjectEndpoint may call back through TShellEndpoint.
    /// </summary>
    public abstract class TwoWayShellEndpointBase<TShellEndpoint, TProjectEndpoint>
        where TShellEndpoint : class
        where TProjectEndpoint : class
    {
        private readonly IProjectProcessController _processController;

        protected TwoWayShellEndpointBase(IProjectProcessController processController)
        {
            _processController = processController;
        }

        /// <summary>
        /// Runs the call on the project process's endpoint.
        /// </summary>
        protected Task<TResult> RemoteExecute<TResult>(Func<TProjectEndpoint, Task<TResult>> call)
        {
            return call(_processController.GetService<TProjectEndpoint>());
        }
    }
}
