using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// AuthenticationInformation operations.
    /// </summary>
    public partial class AuthenticationInformation : IServiceOperations<IdentityServerApi>, IAuthenticationInformation
    {
        public AuthenticationInformation(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
