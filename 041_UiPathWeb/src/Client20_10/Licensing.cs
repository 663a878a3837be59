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
    /// The Licensing operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class Licensing : IServiceOperations<WebApiClient>, ILicensing
    {
        public Licensing(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<UiPath.Web.Client20_10.Models.LicenseResultDto>> AcquireWithHttpMessagesAsync(UiPath.Web.Client20_10.Models.ConsumptionLicenseDto body = default(UiPath.Web.Client20_10.Models.ConsumptionLicenseDto), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/Licensing/Acquire")
                .WithBody(body);
            return Client.SendAsync<UiPath.Web.Client20_10.Models.LicenseResultDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_10.Models.LicenseResultDto>> ReleaseWithHttpMessagesAsync(UiPath.Web.Client20_10.Models.ConsumptionLicenseDto body = default(UiPath.Web.Client20_10.Models.ConsumptionLicenseDto), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/Licensing/Release")
                .WithBody(body);
            return Client.SendAsync<UiPath.Web.Client20_10.Models.LicenseResultDto>(request, customHeaders, cancellationToken);
        }
    }
}
