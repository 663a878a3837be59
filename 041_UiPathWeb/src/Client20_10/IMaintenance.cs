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

    public partial interface IMaintenance
    {
        Task<HttpOperationResponse> EndWithHttpMessagesAsync(int? tenantId = default(int?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<MaintenanceSetting>> GetWithHttpMessagesAsync(int? tenantId = default(int?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> StartWithHttpMessagesAsync(MaintenanceState? phase = default(MaintenanceState?), bool? force = false, bool? killJobs = false, int? tenantId = default(int?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
