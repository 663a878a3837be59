using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// CheckSession operations.
    /// </summary>
    public partial class CheckSession : IServiceOperations<IdentityServerApi>, ICheckSession
    {
        public CheckSession(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
