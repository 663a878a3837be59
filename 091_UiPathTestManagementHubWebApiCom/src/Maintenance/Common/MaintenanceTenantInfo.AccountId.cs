/*
 * Pairs a tenant id with its account id for maintenance queries.
 */
using System;

namespace UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

public class MaintenanceTenantInfo
{
    public Guid Id { get; set; }

    public Guid AccountId { get; set; }
}
