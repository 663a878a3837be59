using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// UserLoginAttempt operations.
    /// </summary>
    public partial class UserLoginAttempt : IServiceOperations<IdentityServerApi>, IUserLoginAttempt
    {
        public UserLoginAttempt(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
