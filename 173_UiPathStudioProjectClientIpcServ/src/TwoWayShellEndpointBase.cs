using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Project.Client.Ipc.Services
{
    /// <summary>
    /// Base of a shell endpoint that calls into the project process, whose endpoint of type
    /// TProjectEndpoint may call back through TShellEndpoint.
    /// </summary>
    public abstract class TwoWayShellEndpointBase<TShellEndpoint, TProjectEndpoint> : OneWayShellEndpointBase<TProjectEndpoint>
        where TShellEndpoint : class
        where TProjectEndpoint : class
    {
        protected TwoWayShellEndpointBase(IProjectProcessController processController) : base(processController)
        {
        }
    }
}
