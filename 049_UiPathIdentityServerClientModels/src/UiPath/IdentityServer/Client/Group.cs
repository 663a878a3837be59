using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Group operations.
    /// </summary>
    public partial class Group : IServiceOperations<IdentityServerApi>, IGroup
    {
        public Group(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
