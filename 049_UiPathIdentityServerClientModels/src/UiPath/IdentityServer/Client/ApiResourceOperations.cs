using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// ApiResource operations.
    /// </summary>
    public partial class ApiResourceOperations : IServiceOperations<IdentityServerApi>, IApiResourceOperations
    {
        public ApiResourceOperations(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }
    }
}
