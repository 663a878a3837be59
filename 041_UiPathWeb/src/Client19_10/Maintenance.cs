namespace UiPath.Web.Client19_10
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
    /// The Maintenance operations, sent through the Client19_10 client.
    /// </summary>
    internal partial class Maintenance : IServiceOperations<WebApiClient>, IMaintenance
    {
        public Maintenance(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<MaintenanceSetting>> GetWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Maintenance/Get");
            return Client.SendAsync<MaintenanceSetting>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> StartWithHttpMessagesAsync(string phase, System.Nullable<bool> force = default(System.Nullable<bool>), System.Nullable<bool> killJobs = default(System.Nullable<bool>), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (phase == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "phase");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/Maintenance/Start")
                .Query("phase", phase)
                .Query("force", force)
                .Query("killJobs", killJobs);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> EndWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/Maintenance/End");
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }
    }
}
