using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Account operations.
    /// </summary>
    public partial class Account : IServiceOperations<IdentityServerApi>, IAccount
    {
        public Account(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
