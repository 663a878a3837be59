using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// ClientSecret operations.
    /// </summary>
    public partial class ClientSecret : IServiceOperations<IdentityServerApi>, IClientSecret
    {
        public ClientSecret(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
