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

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<ODataValueIEnumerableFeatureDefinitionDto>> GetFeatureDefinitionsWithHttpMessagesAsync(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Features/GetFeatureDefinitions");
            return Client.SendAsync<ODataValueIEnumerableFeatureDefinitionDto>(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> UpdateFeaturesBulkWithHttpMessagesAsync(UpdateBulkFeaturesParameters updateBulkFeaturesParameters = default(UpdateBulkFeaturesParameters), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/Features/UpdateFeaturesBulk")
                .WithBody(updateBulkFeaturesParameters);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<ODataValueIEnumerableFeatureValuesPerTenantDto>> GetFeatureValuesPerTenantBulkWithHttpMessagesAsync(FeatureSettingsGetBulk featureSettingsGetBulk, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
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
