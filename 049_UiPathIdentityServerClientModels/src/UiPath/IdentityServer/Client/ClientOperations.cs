using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Client operations.
    /// </summary>
    public partial class ClientOperations : IServiceOperations<IdentityServerApi>, IClientOperations
    {
        public ClientOperations(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
