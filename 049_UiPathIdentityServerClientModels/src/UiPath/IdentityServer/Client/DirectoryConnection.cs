using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// DirectoryConnection operations.
    /// </summary>
    public partial class DirectoryConnection : IServiceOperations<IdentityServerApi>, IDirectoryConnection
    {
        public DirectoryConnection(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
