using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// User operations.
    /// </summary>
    public partial class User : IServiceOperations<IdentityServerApi>, IUser
    {
        public User(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
