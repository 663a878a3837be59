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
    /// The Maintenance operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class Maintenance : IServiceOperations<WebApiClient>, IMaintenance
    {
        public Maintenance(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse> EndWithHttpMessagesAsync(int? tenantId = default(int?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/Maintenance/End")
                .Query("tenantId", tenantId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<MaintenanceSetting>> GetWithHttpMessagesAsync(int? tenantId = default(int?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Maintenance/Get")
                .Query("tenantId", tenantId);
            return Client.SendAsync<MaintenanceSetting>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> StartWithHttpMessagesAsync(MaintenanceState? phase = default(MaintenanceState?), bool? force = false, bool? killJobs = false, int? tenantId = default(int?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/Maintenance/Start")
                .Query("phase", phase)
                .Query("force", force)
                .Query("killJobs", killJobs)
                .Query("tenantId", tenantId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }
    }
}
