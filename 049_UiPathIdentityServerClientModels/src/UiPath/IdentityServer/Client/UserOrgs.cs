using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// UserOrgs operations.
    /// </summary>
    public partial class UserOrgs : IServiceOperations<IdentityServerApi>, IUserOrgs
    {
        public UserOrgs(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
