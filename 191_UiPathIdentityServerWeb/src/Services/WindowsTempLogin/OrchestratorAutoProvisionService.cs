/*
 * Client for two user-provisioning endpoints of an Orchestrator service, addressed relative to the
 * injected HttpClient. Each call first obtains a client token from the token generator and sets it
 * as a Bearer header on the client's default headers. GetTenantsAsync then queries tenants for a
 * domain and identifier, and MapLoginAsync posts a mapping of that login to a tenancy name.
 * Because the header sits in DefaultRequestHeaders, it applies to every request sent through that
 * HttpClient instance, including those from other callers sharing it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Application.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Web;

namespace UiPath.IdentityServer.Web.Services.WindowsTempLogin
{
    public class OrchestratorAutoProvisionService : IOrchestratorAutoProvisionService
    {
        private const string GetTenantsUrl = "api/UserProvision/GetTenants";
        private const string MapLoginUrl = "api/UserProvision/MapLogin";
        private const string AuthenticationScheme = "Bearer";
        private readonly HttpClient _orchestratorClient;
        private readonly ITokenGeneratorService _tokenGeneratorService;
        /// <summary>
        /// The logger's category is UserOrgsMappingService, so these entries are filed under that
        /// category rather than this class.
        /// </summary>
        private readonly ILogger<UserOrgsMappingService> _logger;

        public OrchestratorAutoProvisionService(HttpClient orchestratorClient, ITokenGeneratorService tokenGeneratorService, ILogger<UserOrgsMappingService> logger)
        {
            _orchestratorClient = orchestratorClient;
            _tokenGeneratorService = tokenGeneratorService;
            _logger = logger;
        }

        public async Task<List<OrchestratorTenantDto>> GetTenantsAsync(string domain, string identifier)
        {
            var accessToken = await _tokenGeneratorService.GenerateOrchestratorClientTokenAsync();

            // Replaced on every call, so concurrent calls on a shared client overwrite each
            // other's header value.
            _orchestratorClient.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue(AuthenticationScheme, accessToken);
            
            _logger.LogInformation("OrchestratorClient:GetTenantsAsync by domain:{domain}, identifier:{identifier}", domain, identifier);

            // The collection's ToString URL-encodes its values. Example: domain "corp", identifier
            // "a b" becomes "domain=corp&identifier=a+b".
            var query = HttpUtility.ParseQueryString(string.Empty);
            query.Add("domain", domain);
            query.Add("identifier", identifier);

            var response = await _orchestratorClient.GetAsync($"{GetTenantsUrl}?{query}");

            // Any non-success status throws, carrying the status code in the message.
            if (response == null || !response.IsSuccessStatusCode)
                throw new HttpRequestException("OrchestratorClient:GetTenantsAsync returns unexpected status code: " + response?.StatusCode.ToString());

            string responseString = await response.Content.ReadAsStringAsync();

            try
            {
                // A body of literal JSON null deserializes to null rather than an empty list.
                return JsonConvert.DeserializeObject<List<OrchestratorTenantDto>>(responseString);
            }
            catch (Exception e)
            {
                // Malformed JSON is logged and turned into an empty list, which callers cannot
                // tell apart from "no tenants".
                _logger.LogError("Got exception while deserializing response from OrchestratorClient:GetTenantsAsync", e);
                return new List<OrchestratorTenantDto>();
            }
        }

        public async Task<bool> MapLoginAsync(string domain, string identifier, string tenancyName)
        {
            var accessToken = await _tokenGeneratorService.GenerateOrchestratorClientTokenAsync();

            _orchestratorClient.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue(AuthenticationScheme, accessToken);

            _logger.LogInformation("OrchestratorClient:MapLoginAsync by domain:{domain}, identifier:{identifier}, tenancyName:{tenancyName}", domain, identifier, tenancyName);

            // Json.NET serializes the anonymous object with property names domain, identifier and
            // tenancyName, as written.
            var response = await _orchestratorClient.PostAsync(MapLoginUrl, CreateJsonContent(new
            {
                domain,
                identifier,
                tenancyName
            }));

            // Unlike GetTenantsAsync, a failed status is reported as false instead of an
            // exception.
            return response.IsSuccessStatusCode;
        }

        private static StringContent CreateJsonContent(object payload)
        {
            return new StringContent(
                JsonConvert.SerializeObject(payload),
                Encoding.UTF8,
                "application/json");
        }

    }

    /// <summary>
    /// Json.NET matches these properties to response fields without regard to case.
    /// </summary>
    public class OrchestratorTenantDto
    {
        public string Name { get; set; }
        public string Key { get; set; }
        public string DisplayName { get; set; }
    }
}
