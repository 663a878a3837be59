using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Language operations.
    /// </summary>
    public partial class Language : IServiceOperations<IdentityServerApi>, ILanguage
    {
        public Language(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
