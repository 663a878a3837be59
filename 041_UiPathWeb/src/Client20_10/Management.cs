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
    /// The Management operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class Management : IServiceOperations<WebApiClient>, IManagement
    {
        public Management(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<IList<BackgroundTasksDescriptorDto>>> GetBackgroundTasksDescriptorsWithHttpMessagesAsync(int? tenantId = default(int?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Management/GetBackgroundTasksDescriptors")
                .Query("tenantId", tenantId);
            return Client.SendAsync<IList<BackgroundTasksDescriptorDto>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<OptionalServiceTablesDto>> GetOptionalServiceTablesWithHttpMessagesAsync(OptionalServiceName? optionalServiceName = default(OptionalServiceName?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Management/GetOptionalServiceTables")
                .Query("optionalServiceName", optionalServiceName);
            return Client.SendAsync<OptionalServiceTablesDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<IList<TableDto>>> GetTablesWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Management/GetTables");
            return Client.SendAsync<IList<TableDto>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<ToolVersionDto>> GetToolVersionWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Management/GetToolVersion");
            return Client.SendAsync<ToolVersionDto>(request, customHeaders, cancellationToken);
        }
    }
}
