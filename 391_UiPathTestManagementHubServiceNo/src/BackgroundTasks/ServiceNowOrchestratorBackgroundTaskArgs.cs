/*
 * Task arguments carrying a Test Manager project id and a test execution id.
 */
namespace UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;

public class ServiceNowOrchestratorBackgroundTaskArgs
{
    public Guid TmProjectId { get; set; }
    public Guid TmTestExecutionId { get; set; }
}
