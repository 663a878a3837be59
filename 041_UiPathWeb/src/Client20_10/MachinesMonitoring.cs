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
    /// The MachinesMonitoring operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class MachinesMonitoring : IServiceOperations<WebApiClient>, IMachinesMonitoring
    {
        public MachinesMonitoring(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<HealthStateDataOfMachineHealthStateData>> GetMachinesHealthStateWithHttpMessagesAsync(MachinesMonitoringFilters body = default(MachinesMonitoringFilters), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/MachinesMonitoring/GetMachinesHealthState")
                .WithBody(body)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<HealthStateDataOfMachineHealthStateData>(request, customHeaders, cancellationToken);
        }
    }
}
