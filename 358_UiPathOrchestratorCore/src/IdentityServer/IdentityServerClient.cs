using UiPath.IdentityServer.Client;

namespace UiPath.Orchestrator.Core.IdentityServer
{
    /// <summary>
    /// The identity service's API client, as the host configured it (address and credentials).
    /// </summary>
    public class IdentityServerClient
    {
        public IdentityServerClient(IIdentityServerApi api)
        {
            Api = api;
        }

        public IIdentityServerApi Api { get; }
    }
}
