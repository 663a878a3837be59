using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// UserInvite operations.
    /// </summary>
    public partial class UserInvite : IServiceOperations<IdentityServerApi>, IUserInvite
    {
        public UserInvite(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
