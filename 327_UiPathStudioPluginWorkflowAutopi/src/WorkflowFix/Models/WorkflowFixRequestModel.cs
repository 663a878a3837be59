/*
 * Holds the payload of a workflow fix request: the serialized workflow, its errors, target
 * framework, name, object definitions and type-definition text. The request is routed to the fix
 * endpoint taken from the connection settings.
 */
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Utils;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Models
{
    internal class WorkflowFixRequestModel : AutopilotRequest
    {
        public string CurrentWorkflow { get; set; }
        public string TargetFramework { get; set; }
        public string AvailableAdditionalTypeDefinitions { get; set; }
        public string WorkflowName { get; set; }
        public List<ObjectModelDto> Objects { get; set; }
        public List<string> Errors { get; set; }

        /// <summary>
        /// Resolves the endpoint by passing the FixWorkflowUrl entry of the settings through their
        /// GetServiceUrl.
        /// </summary>
        public override string GetEndpointUrl(IOnlineServicesConnectionSettings settingsService)
        {
            return settingsService.GetServiceUrl(settingsService.OnlineServicesUrls.FixWorkflowUrl);
        }
    }
}
