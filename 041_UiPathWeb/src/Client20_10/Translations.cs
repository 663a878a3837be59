namespace UiPath.Web.Client20_10
{
    using Microsoft.Rest;
    using System;
    using Models;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The Translations operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class Translations : IServiceOperations<WebApiClient>, ITranslations
    {
        public Translations(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<IDictionary<string, string>>> GetTranslationsWithHttpMessagesAsync(string lang = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Translations/GetTranslations")
                .Query("lang", lang);
            return Client.SendAsync<IDictionary<string, string>>(request, customHeaders, cancellationToken);
        }
    }
}
