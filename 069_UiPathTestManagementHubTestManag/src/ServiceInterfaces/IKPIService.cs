/*
 * Declares three KPI queries: coverage and connector defects for one project, and an automation
 * rate that takes no project id.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

public interface IKPIService
{
    Task<KPICoverageDto> GetCoverageKPIAsync(Guid projectId);

    Task<KPIAutomationRateDto> GetAutomationRateKPIAsync();

    Task<KPIConnectorDefectsDto> GetConnectorDefectsKPIAsync(Guid projectId);
}
