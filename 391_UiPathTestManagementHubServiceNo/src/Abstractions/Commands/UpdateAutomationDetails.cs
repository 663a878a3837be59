using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

/// <summary>
/// The automation a hub test case now points at (from TestCaseUpdated).
/// </summary>
public class UpdateAutomationDetails : CommandBase
{
    public Guid TmTestCaseId { get; set; }

    public Guid? AutomationId { get; set; }

    public string AutomationProjectName { get; set; }

    public string AutomationTestCaseName { get; set; }
}
