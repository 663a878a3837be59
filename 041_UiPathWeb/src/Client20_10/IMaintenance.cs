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
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> EndWithHttpMessagesAsync(int? tenantId = default(int?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<MaintenanceSetting>> GetWithHttpMessagesAsync(int? tenantId = default(int?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> StartWithHttpMessagesAsync(MaintenanceState? phase = default(MaintenanceState?), bool? force = false, bool? killJobs = false, int? tenantId = default(int?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }
}
