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
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<ODataValueIEnumerableFeatureDefinitionDto>> GetFeatureDefinitionsWithHttpMessagesAsync(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> UpdateFeaturesBulkWithHttpMessagesAsync(UpdateBulkFeaturesParameters updateBulkFeaturesParameters = default(UpdateBulkFeaturesParameters), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<ODataValueIEnumerableFeatureValuesPerTenantDto>> GetFeatureValuesPerTenantBulkWithHttpMessagesAsync(FeatureSettingsGetBulk featureSettingsGetBulk, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }
}
