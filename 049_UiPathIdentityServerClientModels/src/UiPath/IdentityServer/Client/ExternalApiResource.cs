using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// ExternalApiResource operations.
    /// </summary>
    public partial class ExternalApiResource : IServiceOperations<IdentityServerApi>, IExternalApiResource
    {
        public ExternalApiResource(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
