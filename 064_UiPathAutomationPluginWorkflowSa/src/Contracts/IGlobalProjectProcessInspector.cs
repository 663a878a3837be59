/*
 * Contract for project-wide queries: which designers are open and which activities they hold.
 * Passing null for designerId is the default.
 */
namespace UiPath.Automation.Plugin.Workflow.Satellite.Contracts
{
    using System.Threading.Tasks;
    using UiPath.Automation.Plugin.Workflow.Satellite.Models;
    using UiPath.Studio.Plugin.AutomationGateway.Contracts;

    public interface IGlobalProjectProcessInspector
    {
        Task<InspectionResult<DesignerDescription[]>> GetOpenDesigners();

        Task<InspectionResult<ActivityInstanceDescription[]>> GetAllActivities(string designerId = null);
    }
}
