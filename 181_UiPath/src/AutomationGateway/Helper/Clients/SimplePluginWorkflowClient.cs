/*
 * Blocking workflow-plugin calls that list the open designers, list one designer's activities, and
 * find an activity by name. Both list calls turn a null payload into AutomationGatewayException,
 * so callers get either an array or an exception. GetActivityByName builds on GetAllActivities.
 */
using System;
using System.Linq;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.AutomationGateway.Helper.Exceptions;
using UiPath.AutomationGateway.Helper.GatewayClient;
using UiPath.AutomationGateway.Helper.Utils;

namespace UiPath.AutomationGateway.Helper.Clients
{
    public class SimplePluginWorkflowClient
    {
        private readonly IGatewayClient _client;
        public FullPluginWorkflowClient FullClient { get; }

        public SimplePluginWorkflowClient(IGatewayClient client)
        {
            _client = client;
            FullClient = new FullPluginWorkflowClient(client);
        }

        public DesignerDescription[] GetAllOpenWorkflows()
        {
            // GetResult blocks, and rethrows the request's own exception rather than an
            // AggregateException.
            var workflows =
                _client.GetSimpleResultAsync<DesignerDescription[]>("/plugin.workflow/inspect/workflows").GetResult();
            if (workflows == null)
            {
                throw new AutomationGatewayException("GetAllOpenWorkflows failed");
            }

            return workflows;
        }

        public ActivityInstanceDescription[] GetAllActivities(DesignerDescription designer)
        {
            var uri = _client.FillInEndpointParams("/plugin.workflow/inspect/workflow/{id?}",
                ("id", designer.Id));
            var activities = _client.GetSimpleResultAsync<ActivityInstanceDescription[]>(uri).GetResult();
            if (activities == null)
            {
                throw new AutomationGatewayException("GetAllActivities failed");
            }

            return activities;
        }

        public ActivityInstanceDescription GetActivityByName(string activityName, DesignerDescription designer)
        {
            var activities = GetAllActivities(designer);
            if (activities == null)
            {
                return null;
            }

            // Matching is case-sensitive under the invariant culture. If several activities share
            // the name, the first in the returned order wins, and if none match the result is
            // null.
            var results = activities.Where(a =>
                string.Compare(a.Name, activityName, StringComparison.InvariantCulture) == 0);
            if (results == null)
            {
                return null;
            }

            return results.FirstOrDefault();
        }
    }
}
