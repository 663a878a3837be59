using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// RobotAccount operations.
    /// </summary>
    public partial class RobotAccount : IServiceOperations<IdentityServerApi>, IRobotAccount
    {
        public RobotAccount(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
