using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Organization operations.
    /// </summary>
    public partial class Organization : IServiceOperations<IdentityServerApi>, IOrganization
    {
        public Organization(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
