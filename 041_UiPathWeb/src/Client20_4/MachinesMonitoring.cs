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
    /// The MachinesMonitoring operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class MachinesMonitoring : IServiceOperations<WebApiClient>, IMachinesMonitoring
    {
        public MachinesMonitoring(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<HealthStateDataMachineHealthStateData>> GetMachinesHealthStateWithHttpMessagesAsync(MachinesMonitoringFilters filters, long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (filters == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "filters");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/MachinesMonitoring/GetMachinesHealthState")
                .WithBody(filters)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<HealthStateDataMachineHealthStateData>(request, customHeaders, cancellationToken);
        }
    }
}
