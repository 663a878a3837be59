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
    /// The JobTriggers operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class JobTriggers : IServiceOperations<WebApiClient>, IJobTriggers
    {
        public JobTriggers(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<ODataValueIEnumerableJobTriggerDto>> GetWithHttpMessagesAsync(string expand = default(string), string filter = default(string), string select = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "odata/JobTriggers")
                .Query("$expand", expand)
                .Query("$filter", filter)
                .Query("$select", select)
                .Query("$orderby", orderby)
                .Query("$top", top)
                .Query("$skip", skip)
                .Query("$count", count)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<ODataValueIEnumerableJobTriggerDto>(request, customHeaders, cancellationToken);
        }
    }
}
