using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Setting operations.
    /// </summary>
    public partial class Setting : IServiceOperations<IdentityServerApi>, ISetting
    {
        public Setting(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
