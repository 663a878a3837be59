/*
 * Async wrappers over the workflow plugin's business-profile endpoints that return the whole
 * inspection result, not just its payload. Each method first fills a route template's placeholders
 * through the shared gateway client, then awaits GetFullResultAsync on that route. Placeholder
 * keys are given exactly as they appear in the template, including any ':int' suffix. The editor
 * and decorator calls take raw id strings, while GetCommonScenarios reads ids from description
 * objects.
 */
#region

using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.AutomationGateway.Helper.GatewayClient;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;

#endregion

namespace UiPath.AutomationGateway.Helper.Clients
{
    [ExcludeFromCodeCoverage]
    public class FullBusinessProfileClient
    {
        private readonly IGatewayClient _client;

        public FullBusinessProfileClient(IGatewayClient client)
        {
            _client = client;
        }

        public async Task<IInspectionResult<EditorDescription[]>> GetAllEditorsAsync(string designerId,
            string activityId)
        {
            var uri = _client.FillInEndpointParams("/plugin.workflow/business/inspect/editors/{workflowId?}/{activityId}",
                ("workflowId", designerId),
                ("activityId", activityId));
            return await _client.GetFullResultAsync<EditorDescription[]>(uri);
        }

        public async Task<IInspectionResult<PopupMenuDescription>> GetEditorDecoratorMenuAsync(string designerId,
            string activityId, int editorIndex)
        {
            // With editorIndex 2, the '{editorIndex:int}' placeholder is filled with the text '2'.
            var uri = _client.FillInEndpointParams(
                "/plugin.workflow/business/inspect/decorator/{workflowId?}/{activityId}/{editorIndex:int}",
                ("workflowId", designerId),
                ("activityId", activityId),
                ("editorIndex:int", editorIndex.ToString()));
            return await _client.GetFullResultAsync<PopupMenuDescription>(uri);
        }

        public async Task ActivateEditorDecoratorMenu(string designerId, string activityId, int editorIndex,
            int menuItemIndex)
        {
            var uri = _client.FillInEndpointParams(
                "/plugin.workflow/business/activate/decorator/{workflowId?}/{activityId}/{editorIndex:int}/{decoratorMenuItemIndex:int}",
                ("workflowId", designerId),
                ("activityId", activityId),
                ("editorIndex:int", editorIndex.ToString()),
                ("decoratorMenuItemIndex:int", menuItemIndex.ToString())
            );
            // The response is read as object and discarded, so the returned task only tracks
            // completion of the call.
            await _client.GetFullResultAsync<object>(uri);
        }


        /// <summary>
        /// Reads designer.Id and activity.Id, so a null argument throws NullReferenceException
        /// before any request is made. Unlike the editor routes, this template has no optional
        /// workflowId.
        /// </summary>
        public async Task<IInspectionResult<CommonScenarioDescription[]>> GetCommonScenarios(
            DesignerDescription designer, ActivityInstanceDescription activity, int index)
        {
            var uri = _client.FillInEndpointParams(
                "/plugin.workflow/business/inspect/commonscenarios/{workflowId}/{parentId}/{index:int}",
                ("workflowId", designer.Id),
                ("parentId", activity.Id),
                ("index:int", index.ToString()));
            return await _client.GetFullResultAsync<CommonScenarioDescription[]>(uri);
        }
    }
}
