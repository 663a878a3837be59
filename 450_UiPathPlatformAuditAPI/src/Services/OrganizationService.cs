/*
 * Fetches an organization from the OMS API over HTTP and turns the JSON body into an
 * OrganizationDto. GetOrganizationAsync rejects an empty id, logs the call, builds a relative url
 * and passes it to GetAsync. GetAsync sends a GET through the factory's named client and throws
 * BadServiceResponseException on any non-success status. The relative url only resolves if that
 * named client has a base address.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Audit.API.Models;
using UiPath.Platform.Audit.API.Services.Interfaces;
using UiPath.Platform.Service.ExceptionHandling;

namespace UiPath.Platform.Audit.API.Services
{
    public class OrganizationService : IOrganizationService
    {
        /// <summary>
        /// The factory looks up the client's configuration under this name.
        /// </summary>
        public const string OmsClientName = "oms-api";
        private const string OmsOrganizationServiceUrlPrefix = "api/organization";

        private readonly IHttpClientFactory _clientFactory;
        private readonly IUiPathLogger<OrganizationService> _logger;

        public OrganizationService(IHttpClientFactory clientFactory, IUiPathLogger<OrganizationService> logger)
        {
            _clientFactory = clientFactory;
            _logger = logger;
        }

        public async Task<OrganizationDto> GetOrganizationAsync(Guid organizationId)
        {
            // An empty Guid counts as a missing argument, so no request is sent.
            if (organizationId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(organizationId));
            }

            _logger.LogInformation("{0} - Calling OMS for getting organization with Id {1}.", nameof(GetOrganizationAsync).AsNotPii(), organizationId.AsNotPii());

            // The Guid is written in its hyphenated form, giving api/organization/ followed by 36
            // characters.
            var url = $"{OmsOrganizationServiceUrlPrefix}/{organizationId}";
            var response = await GetAsync(url, CancellationToken.None);
            // A body of null gives a null result. Newtonsoft does not enforce the DataAnnotations
            // Required attribute, so a missing id comes back as Guid.Empty.
            var directoryOrganizationDto = JsonConvert.DeserializeObject<OrganizationDto>(await response.Content.ReadAsStringAsync());

            return directoryOrganizationDto;
        }

        private async Task<HttpResponseMessage> GetAsync(string url, CancellationToken token)
        {
            using var httpRequest = new HttpRequestMessage(HttpMethod.Get, url);

            using var client = _clientFactory.CreateClient(OmsClientName);
            var response = await client.SendAsync(httpRequest, token);

            // Any status outside 200–299 lands here. The response returned below is always a
            // success.
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError("{0} - Call to OMS API Service failed for method - {1} on url - {2}.",
                    nameof(GetAsync).AsNotPii(), response.RequestMessage!.Method.AsNotPii(), response.RequestMessage!.RequestUri.AsNotPii());
                throw new BadServiceResponseException($"Call to OMS API Service failed for method={response.RequestMessage.Method} on url={response.RequestMessage.RequestUri}");
            }

            return response;
        }
    }
}
