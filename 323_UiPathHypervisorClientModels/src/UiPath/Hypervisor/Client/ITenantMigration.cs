using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Hypervisor.Client.Models;

namespace UiPath.Hypervisor.Client
{
    /// <summary>
    /// ITenantMigration operations.
    /// </summary>
    public partial interface ITenantMigration
    {
        /// <summary>
        /// This operation checks compatibility between the source tenant and the
        /// destination tenant
        /// </summary>
        /// <param name='tenantKey'>
        /// </param>
        /// <param name='role'>
        /// </param>
        /// <param name='body'>
        /// This operation checks compatibility between the source tenant and
        /// the destination tenant
        /// </param>
        /// <param name='customHeaders'>
        /// Headers that will be added to request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        System.Threading.Tasks.Task<HttpOperationResponse<CompatibilityReportResponse>> GetCompatibilityReportByTenantkeyAndRoleWithHttpMessagesAsync(System.Guid tenantKey, UiPath.Hypervisor.Client.Models.TenantMigrationRole role, UiPath.Hypervisor.Client.Models.CompatibilityReportRequest body = default(UiPath.Hypervisor.Client.Models.CompatibilityReportRequest), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// This operation activates or deactivates maintenance mode on the
        /// tenant, based on the role (source or destination)
        /// </summary>
        /// <param name='tenantKey'>
        /// </param>
        /// <param name='role'>
        /// </param>
        /// <param name='body'>
        /// This operation activates or deactivates maintenance mode on the
        /// tenant, based on the role (source or destination)
        /// </param>
        /// <param name='customHeaders'>
        /// Headers that will be added to request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        System.Threading.Tasks.Task<HttpOperationResponse<DataMoveResponse>> MaintenanceModeByTenantkeyAndRoleWithHttpMessagesAsync(System.Guid tenantKey, UiPath.Hypervisor.Client.Models.TenantMigrationRole role, UiPath.Hypervisor.Client.Models.MaintenanceModeRequest body = default(UiPath.Hypervisor.Client.Models.MaintenanceModeRequest), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// This operation moves pre-maintenance data of the tenant, based on the
        /// role (source or destination)
        /// </summary>
        /// <param name='tenantKey'>
        /// </param>
        /// <param name='role'>
        /// </param>
        /// <param name='body'>
        /// This operation moves pre-maintenance data of the tenant, based on the
        /// role (source or destination)
        /// </param>
        /// <param name='customHeaders'>
        /// Headers that will be added to request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        System.Threading.Tasks.Task<HttpOperationResponse<DataMoveResponse>> PreMaintenanceDataMoveByTenantkeyAndRoleWithHttpMessagesAsync(System.Guid tenantKey, UiPath.Hypervisor.Client.Models.TenantMigrationRole role, UiPath.Hypervisor.Client.Models.DataMoveRequest body = default(UiPath.Hypervisor.Client.Models.DataMoveRequest), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
