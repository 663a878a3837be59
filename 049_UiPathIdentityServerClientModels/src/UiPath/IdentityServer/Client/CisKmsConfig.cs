using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// CisKmsConfig operations.
    /// </summary>
    public partial class CisKmsConfig : IServiceOperations<IdentityServerApi>, ICisKmsConfig
    {
        public CisKmsConfig(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
