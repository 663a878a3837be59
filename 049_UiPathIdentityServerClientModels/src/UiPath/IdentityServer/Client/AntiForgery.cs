using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// AntiForgery operations.
    /// </summary>
    public partial class AntiForgery : IServiceOperations<IdentityServerApi>, IAntiForgery
    {
        public AntiForgery(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
