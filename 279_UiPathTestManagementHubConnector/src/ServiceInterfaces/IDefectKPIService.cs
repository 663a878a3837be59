using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;

/// <summary>
/// One implementation per connector type, selected by ConnectorType.
/// </summary>
public interface IDefectKPIService
{
    /// <summary>
    /// Connectors for which the particular KPI service is responsible 
    /// </summary>
    string ConnectorType { get; }

    Task<KPIConnectorDefectsDto?> GetDefectKPIsAsync(Guid connectionId);
}
