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
    /// The Maintenance operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class Maintenance : IServiceOperations<WebApiClient>, IMaintenance
    {
        public Maintenance(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<MaintenanceSetting>> GetWithHttpMessagesAsync(int? tenantId = default(int?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Maintenance/Get")
                .Query("tenantId", tenantId);
            return Client.SendAsync<MaintenanceSetting>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> StartWithHttpMessagesAsync(string phase, bool? force = default(bool?), bool? killJobs = default(bool?), int? tenantId = default(int?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (phase == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "phase");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/Maintenance/Start")
                .Query("phase", phase)
                .Query("force", force)
                .Query("killJobs", killJobs)
                .Query("tenantId", tenantId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> EndWithHttpMessagesAsync(int? tenantId = default(int?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/Maintenance/End")
                .Query("tenantId", tenantId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }
    }
}
