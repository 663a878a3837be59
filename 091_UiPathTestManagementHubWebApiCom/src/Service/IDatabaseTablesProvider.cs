/*
 * Lists database table information and reports how many background tasks are running for a given
 * tenant.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;

namespace UiPath.TestManagementHub.WebApiCommon.Service;

public interface IDatabaseTablesProvider
{
    List<TableInfoDto> Get();

    int GetRunningBackgroundTasksCountForTenant(Guid tenantId);
}
