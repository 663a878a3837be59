using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// SigningCredential operations.
    /// </summary>
    public partial class SigningCredential : IServiceOperations<IdentityServerApi>, ISigningCredential
    {
        public SigningCredential(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
