using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Directory operations.
    /// </summary>
    public partial class Directory : IServiceOperations<IdentityServerApi>, IDirectory
    {
        public Directory(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
