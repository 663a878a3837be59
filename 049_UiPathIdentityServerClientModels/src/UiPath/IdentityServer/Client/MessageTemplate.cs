using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// MessageTemplate operations.
    /// </summary>
    public partial class MessageTemplate : IServiceOperations<IdentityServerApi>, IMessageTemplate
    {
        public MessageTemplate(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
