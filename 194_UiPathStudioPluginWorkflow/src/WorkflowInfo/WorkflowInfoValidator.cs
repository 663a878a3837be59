/*
 * Checks a workflow's tooltip and help link, with each check returning a localized error message
 * or null. IsValid is true only when both checks return null. A null info object counts as valid.
 */
using System;
using System.Linq;
using UiPath.Studio.Shared;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using WorkflowInformation = UiPath.StudioCommon.ActivitiesMetadata.WorkflowInformation;

namespace UiPath.Studio.Plugin.Workflow.WorkflowInfo
{
    internal class WorkflowInfoValidator
    {
        private const int MaxTooltipLength = 512;

        private readonly WorkflowInformation _workflowInfo;
        private readonly string[] _supportedSchems = { Uri.UriSchemeHttp, Uri.UriSchemeHttps };

        public WorkflowInfoValidator(WorkflowInformation workflowInfo)
        {
            _workflowInfo = workflowInfo;
        }

        public bool IsValid => GetTooltipValidationError() == null && GetHelpLinkValidationError() == null;

        public string GetTooltipValidationError()
        {
            // A null info object or tooltip is treated as empty; 512 characters pass and 513 fail.
            var val = _workflowInfo?.Tooltip ?? string.Empty;
            return val.Length > MaxTooltipLength ? strings.TooltipTooLong : null;
        }

        public string GetHelpLinkValidationError()
        {
            // An empty or missing help link is allowed.
            var link = _workflowInfo?.HelpLink;
            if (string.IsNullOrEmpty(link))
            {
                return null;
            }
           
            // The following checks run on the link after ExpandEnvironmentVariables has been
            // applied, not on the raw text.
            link = link.ExpandEnvironmentVariables();

            if (!Uri.TryCreate(link, UriKind.Absolute, out var uri))
            {
                return strings.Url_InvalidFeed;
            }

            if (!_supportedSchems.Contains(uri.Scheme))
            {
                return strings.Url_NotSupportedScheme;
            }

            // Even a link that parses as absolute must also pass the well-formedness check, or it
            // gets the invalid-feed message.
            return !Uri.IsWellFormedUriString(link, UriKind.RelativeOrAbsolute) ? strings.Url_InvalidFeed : null;
        }
    }
}
