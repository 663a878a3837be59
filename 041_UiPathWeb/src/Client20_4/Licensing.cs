namespace UiPath.Web.Client20_4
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
    /// The Licensing operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class Licensing : IServiceOperations<WebApiClient>, ILicensing
    {
        public Licensing(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<LicenseResult>> AcquireWithHttpMessagesAsync(ConsumptionLicenseDto dto, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (dto == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "dto");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/Licensing/Acquire")
                .WithBody(dto);
            return Client.SendAsync<LicenseResult>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<LicenseResult>> ReleaseWithHttpMessagesAsync(ConsumptionLicenseDto dto, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (dto == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "dto");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/Licensing/Release")
                .WithBody(dto);
            return Client.SendAsync<LicenseResult>(request, customHeaders, cancellationToken);
        }
    }
}
