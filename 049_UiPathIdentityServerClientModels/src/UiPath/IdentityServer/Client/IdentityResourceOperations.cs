using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// IdentityResource operations.
    /// </summary>
    public partial class IdentityResourceOperations : IServiceOperations<IdentityServerApi>, IIdentityResourceOperations
    {
        public IdentityResourceOperations(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
