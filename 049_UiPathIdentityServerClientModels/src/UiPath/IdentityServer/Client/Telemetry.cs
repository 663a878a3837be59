using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Telemetry operations.
    /// </summary>
    public partial class Telemetry : IServiceOperations<IdentityServerApi>, ITelemetry
    {
        public Telemetry(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
