using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Partition operations.
    /// </summary>
    public partial class Partition : IServiceOperations<IdentityServerApi>, IPartition
    {
        public Partition(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
