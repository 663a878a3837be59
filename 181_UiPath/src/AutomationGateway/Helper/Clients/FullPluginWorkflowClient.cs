/*
 * Async workflow-plugin calls that return full inspection results for the list of open designers,
 * or for the activities of one designer. The designer's id fills the route's optional id segment.
 */
using System.Threading.Tasks;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.AutomationGateway.Helper.GatewayClient;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;

namespace UiPath.AutomationGateway.Helper.Clients
{
    public class FullPluginWorkflowClient
    {
        private readonly IGatewayClient _client;

        public FullPluginWorkflowClient(IGatewayClient client)
        {
            _client = client;
        }

        public async Task<IInspectionResult<DesignerDescription[]>> GetAllOpenWorkflowsAsync()
        {
            // Each designer returned carries the Id that GetAllActivitiesAsync expects as
            // designerId.
            return await _client.GetFullResultAsync<DesignerDescription[]>("/plugin.workflow/inspect/workflows");
        }

        public async Task<IInspectionResult<ActivityInstanceDescription[]>> GetAllActivitiesAsync(string designerId)
        {
            var uri = _client.FillInEndpointParams("/plugin.workflow/inspect/workflow/{id?}",
                ("id", designerId));
            return await _client.GetFullResultAsync<ActivityInstanceDescription[]>(uri);
        }
    }
}
