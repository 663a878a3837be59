using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Rule operations.
    /// </summary>
    public partial class Rule : IServiceOperations<IdentityServerApi>, IRule
    {
        public Rule(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
