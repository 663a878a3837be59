using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// AuditQuery operations.
    /// </summary>
    public partial class AuditQuery : IServiceOperations<IdentityServerApi>, IAuditQuery
    {
        public AuditQuery(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
