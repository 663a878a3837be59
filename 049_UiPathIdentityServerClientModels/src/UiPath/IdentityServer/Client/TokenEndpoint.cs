using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// TokenEndpoint operations.
    /// </summary>
    public partial class TokenEndpoint : IServiceOperations<IdentityServerApi>, ITokenEndpoint
    {
        public TokenEndpoint(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
