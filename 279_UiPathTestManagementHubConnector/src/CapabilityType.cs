/*
 * The kinds of items a connector connection may support.
 */
namespace UiPath.TestManagementHub.Connectors.ConnectorContract;

public enum CapabilityType
{
    Requirement,
    Defect,
    TestCase,
    Execution,
}
