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

    public partial interface IFeatures
    {
        Task<HttpOperationResponse<ODataValueIEnumerableFeatureDefinitionDto>> GetFeatureDefinitionsWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> UpdateFeaturesBulkWithHttpMessagesAsync(UpdateBulkFeaturesParameters updateBulkFeaturesParameters = default(UpdateBulkFeaturesParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<ODataValueIEnumerableFeatureValuesPerTenantDto>> GetFeatureValuesPerTenantBulkWithHttpMessagesAsync(FeatureSettingsGetBulk featureSettingsGetBulk, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
