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
    /// The Features operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class Features : IServiceOperations<WebApiClient>, IFeatures
    {
        public Features(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<ODataValueIEnumerableFeatureDefinitionDto>> GetFeatureDefinitionsWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Features/GetFeatureDefinitions");
            return Client.SendAsync<ODataValueIEnumerableFeatureDefinitionDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> UpdateFeaturesBulkWithHttpMessagesAsync(UpdateBulkFeaturesParameters updateBulkFeaturesParameters = default(UpdateBulkFeaturesParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/Features/UpdateFeaturesBulk")
                .WithBody(updateBulkFeaturesParameters);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<ODataValueIEnumerableFeatureValuesPerTenantDto>> GetFeatureValuesPerTenantBulkWithHttpMessagesAsync(FeatureSettingsGetBulk featureSettingsGetBulk, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (featureSettingsGetBulk == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "featureSettingsGetBulk");
            }
            featureSettingsGetBulk.Validate();
            var request = new WebApiRequest(HttpMethod.Post, "api/Features/GetFeatureValuesPerTenantBulk")
                .WithBody(featureSettingsGetBulk);
            return Client.SendAsync<ODataValueIEnumerableFeatureValuesPerTenantDto>(request, customHeaders, cancellationToken);
        }
    }
}
