using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// UserPartition operations.
    /// </summary>
    public partial class UserPartition : IServiceOperations<IdentityServerApi>, IUserPartition
    {
        public UserPartition(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
