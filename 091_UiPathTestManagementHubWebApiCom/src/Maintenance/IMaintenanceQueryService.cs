/*
 * Fetches the tenant and account id pairs used for maintenance, returned as one list per call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

namespace UiPath.TestManagementHub.WebApiCommon.Maintenance;

public interface IMaintenanceQueryService
{
    Task<List<MaintenanceTenantInfo>> GetAllAsync();
}
