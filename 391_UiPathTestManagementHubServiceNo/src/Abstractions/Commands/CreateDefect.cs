using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

/// <summary>
/// A hub defect to open in ServiceNow, filled from ServiceNowCreateDefectBackgroundTaskArgs.
/// </summary>
public class CreateDefect : CommandBase
{
    public string Name { get; set; }

    public string Description { get; set; }

    public Guid TmDefectId { get; set; }

    public Guid TmProjectId { get; set; }

    public IEnumerable<Guid> LinkedTmRequirements { get; set; }

    public Guid TmTestCaseLogId { get; set; }
}
