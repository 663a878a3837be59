/*
 * Carries the current code, its errors, type definitions, object models and target framework for
 * the code-fix online service, and resolves that service's URL.
 */
using System.Collections.Generic;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Models
{
    internal class CodeFixRequestModel : AutopilotRequest
    {
        public string CurrentCode { get; set; }
        public List<CodeErrorModel> Errors { get; set; }
        public string TypeDefinitions { get; set; }
        public List<ObjectModelDto> Objects { get; set; }
        public string TargetFramework { get; set; }

        /// <summary>
        /// The endpoint comes from the CodeFixUrl configured in the connection settings, passed
        /// through GetServiceUrl, so the request goes wherever those settings point.
        /// </summary>
        public override string GetEndpointUrl(IOnlineServicesConnectionSettings settingsService)
        {
            return settingsService.GetServiceUrl(settingsService.OnlineServicesUrls.CodeFixUrl);
        }
    }
}
