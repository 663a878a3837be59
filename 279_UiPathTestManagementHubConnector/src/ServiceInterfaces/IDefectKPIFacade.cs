/*
 * Returns defect KPI data for a connector and connection type, or null.
 */
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;

public interface IDefectKPIFacade
{
    Task<KPIConnectorDefectsDto?> GetConnectorDefectDtoAsync(Guid connectorId, string connectionType);
}
