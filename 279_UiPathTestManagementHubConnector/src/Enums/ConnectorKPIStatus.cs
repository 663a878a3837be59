/*
 * Outcome states for connector KPI retrieval; None is the zero default.
 */
namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

public enum ConnectorKPIStatus
{
    None = 0,

    Success = 1,

    Failed = 2,

    Unauthorized = 3,
}
