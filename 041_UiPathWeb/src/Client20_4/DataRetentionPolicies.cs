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
    /// The DataRetentionPolicies operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class DataRetentionPolicies : IServiceOperations<WebApiClient>, IDataRetentionPolicies
    {
        public DataRetentionPolicies(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.ODataValueIEnumerableDataRetentionPolicyDto>> GetWithHttpMessagesAsync(string expand = default(string), string filter = default(string), string select = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "odata/DataRetentionPolicies")
                .Query("$expand", expand)
                .Query("$filter", filter)
                .Query("$select", select)
                .Query("$orderby", orderby)
                .Query("$top", top)
                .Query("$skip", skip)
                .Query("$count", count);
            return Client.SendAsync<UiPath.Web.Client20_4.Models.ODataValueIEnumerableDataRetentionPolicyDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.DataRetentionPolicyDto>> PostWithHttpMessagesAsync(UiPath.Web.Client20_4.Models.DataRetentionPolicyDto dataRetentionPolicyDto, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (dataRetentionPolicyDto == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "dataRetentionPolicyDto");
            }
            var request = new WebApiRequest(HttpMethod.Post, "odata/DataRetentionPolicies")
                .WithBody(dataRetentionPolicyDto);
            return Client.SendAsync<UiPath.Web.Client20_4.Models.DataRetentionPolicyDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.DataRetentionPolicyDto>> GetByIdWithHttpMessagesAsync(long id, string expand = default(string), string select = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "odata/DataRetentionPolicies({id})")
                .Path("id", id)
                .Query("$expand", expand)
                .Query("$select", select);
            return Client.SendAsync<UiPath.Web.Client20_4.Models.DataRetentionPolicyDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> PutByIdWithHttpMessagesAsync(long id, UiPath.Web.Client20_4.Models.DataRetentionPolicyDto dataRetentionPolicyDto, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (dataRetentionPolicyDto == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "dataRetentionPolicyDto");
            }
            var request = new WebApiRequest(HttpMethod.Put, "odata/DataRetentionPolicies({id})")
                .Path("id", id)
                .WithBody(dataRetentionPolicyDto);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> DeleteByIdWithHttpMessagesAsync(long id, string ifMatch = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Delete, "odata/DataRetentionPolicies({id})")
                .Path("id", id)
                .Header("If-Match", ifMatch);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }
    }
}
