using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// AuthenticationSetting operations.
    /// </summary>
    public partial class AuthenticationSetting : IServiceOperations<IdentityServerApi>, IAuthenticationSetting
    {
        public AuthenticationSetting(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
