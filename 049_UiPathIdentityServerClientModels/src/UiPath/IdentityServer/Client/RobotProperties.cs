using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// RobotProperties operations.
    /// </summary>
    public partial class RobotProperties : IServiceOperations<IdentityServerApi>, IRobotProperties
    {
        public RobotProperties(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
