/*
 * Blocking counterparts of the business-profile calls, plus toolbox, activity-list and
 * data-manager inspection, all returning only the payload. Each method builds a route from the Id
 * and Index values of description objects and requests it through GetSimpleResultAsync. It then
 * blocks on GetResult or ToCompletion, which rethrow the inner exception instead of an
 * AggregateException. GetEditor builds on GetAllEditors. The decorator calls take an
 * EditorDescription and a NestedMenuItemDescription whose Index values become route segments.
 * FullClient wraps the same gateway client for callers that need the full result.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.AutomationGateway.Helper.GatewayClient;
using UiPath.AutomationGateway.Helper.Utils;

namespace UiPath.AutomationGateway.Helper.Clients
{
    [ExcludeFromCodeCoverage]
    public class SimpleBusinessProfileClient
    {
        private readonly IGatewayClient _client;
        /// <summary>
        /// Built on the same _client, so both wrappers talk to the same gateway.
        /// </summary>
        public FullBusinessProfileClient FullClient { get; }

        public SimpleBusinessProfileClient(IGatewayClient client)
        {
            _client = client;
            FullClient = new FullBusinessProfileClient(client);
        }

        public EditorDescription[] GetAllEditors(DesignerDescription designer, ActivityInstanceDescription activity)
        {
            var uri = _client.FillInEndpointParams("/plugin.workflow/business/inspect/editors/{workflowId?}/{activityId}",
                ("workflowId", designer.Id),
                ("activityId", activity.Id));
            // GetResult blocks the calling thread until the request finishes.
            return _client.GetSimpleResultAsync<EditorDescription[]>(uri).GetResult();
        }

        public EditorDescription GetEditor(DesignerDescription designer, ActivityInstanceDescription activity,
            string targetPropertyName)
        {
            // Fetches every editor of the activity on each call; nothing is cached between
            // lookups.
            var editors = GetAllEditors(designer, activity);

            // Returns null when no editor matches. The match is case-sensitive, so 'Text' does not
            // find 'text'. A null editor array makes FirstOrDefault throw ArgumentNullException.
            return editors.FirstOrDefault(e =>
                string.Compare(e.TargetProperty, targetPropertyName, StringComparison.InvariantCulture) == 0);
        }

        public PopupMenuDescription GetEditorDecoratorMenu(DesignerDescription designer,
            ActivityInstanceDescription activity, EditorDescription editor)
        {
            var uri = _client.FillInEndpointParams(
                "/plugin.workflow/business/inspect/decorator/{workflowId?}/{activityId}/{editorIndex:int}",
                ("workflowId", designer.Id),
                ("activityId", activity.Id),
                ("editorIndex:int", editor.Index.ToString()));
            return _client.GetSimpleResultAsync<PopupMenuDescription>(uri).GetResult();
        }

        public void ActivateEditorDecoratorMenu(DesignerDescription designer, ActivityInstanceDescription activity,
            EditorDescription editor, NestedMenuItemDescription menuItem)
        {
            var uri = _client.FillInEndpointParams(
                "/plugin.workflow/business/activate/decorator/{workflowId?}/{activityId}/{editorIndex:int}/{decoratorMenuItemIndex:int}",
                ("workflowId", designer.Id),
                ("activityId", activity.Id),
                ("editorIndex:int", editor.Index.ToString()),
                ("decoratorMenuItemIndex:int", menuItem.Index.ToString())
            );
            // The response is discarded; ToCompletion only waits, and rethrows the inner exception
            // if the call failed.
            _client.GetSimpleResultAsync<object>(uri).ToCompletion();
        }

        public CommonScenarioDescription[] GetCommonScenarios(DesignerDescription designer,
            ActivityInstanceDescription activity, int index)
        {
            var uri = _client.FillInEndpointParams(
                "/plugin.workflow/business/inspect/commonscenarios/{workflowId}/{parentId}/{index:int}",
                ("workflowId", designer.Id),
                ("parentId", activity.Id),
                ("index:int", index.ToString()));
            return _client.GetSimpleResultAsync<CommonScenarioDescription[]>(uri).GetResult();
        }

        public CategoryDescription[] GetToolboxCategories()
        {
            // The interpolated string has no holes, so this route is fixed.
            var uri = $"/plugin.workflow/business/inspect/categories";
            return _client.GetSimpleResultAsync<CategoryDescription[]>(uri).GetResult();
        }

        public ActivityListItemDescription[] GetActivityListByCategory(string category)
        {
            var uri =
                _client.FillInEndpointParams(
                    "/plugin.workflow/business/inspect/activities/category/{category?}",
                    ("category", category));
            return _client.GetSimpleResultAsync<ActivityListItemDescription[]>(uri).GetResult();
        }

        public ActivityListItemDescription[] GetActivityListByTextFilter(string textFilter)
        {
            var uri =
                _client.FillInEndpointParams(
                    "/plugin.workflow/business/inspect/activities/filter/{textFilter?}",
                    ("textFilter", textFilter));
            return _client.GetSimpleResultAsync<ActivityListItemDescription[]>(uri).GetResult();
        }

        public DataManagerDescription GetDataManager(DesignerDescription designer)
        {
            // Unlike the editor routes, workflowId here has no '?' and is not optional in the
            // template.
            var uri = _client.FillInEndpointParams("/plugin.workflow/business/inspect/datamanager/{workflowId}",
                ("workflowId", designer.Id));
            return _client.GetSimpleResultAsync<DataManagerDescription>(uri).GetResult();
        }
    }
}
