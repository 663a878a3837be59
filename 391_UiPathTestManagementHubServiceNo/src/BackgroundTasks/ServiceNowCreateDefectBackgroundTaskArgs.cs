/*
 * Payload for the defect-creation task: the handler maps it to a CreateDefect command and reads
 * TmTestCaseLogId to fetch attachments.
 */
namespace UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;

public class ServiceNowCreateDefectBackgroundTaskArgs
{
    public string Name { get; set; }
    public string Description { get; set; }
    public Guid TmDefectId { get; set; }
    public Guid TmProjectId { get; set; }
    public IEnumerable<Guid> LinkedTmRequirements { get; set; }
    public Guid TmTestCaseLogId { get; set; }
}
