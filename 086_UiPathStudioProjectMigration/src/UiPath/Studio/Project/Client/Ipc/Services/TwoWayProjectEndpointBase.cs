namespace UiPath.Studio.Project.Client.Ipc.Services
{
    /// <summary>
    /// Base of an endpoint of the project process that also calls back into the shell: the shell
    /// hands its own endpoint when it connects, and derived classes call it through _proxy.
    /// </summary>
    public abstract class TwoWayProjectEndpointBase<TShellEndpoint> where TShellEndpoint : class
    {
        protected TShellEndpoint _proxy;

        public void Connect(TShellEndpoint shellEndpoint)
        {
            _proxy = shellEndpoint;
        }
    }
}
