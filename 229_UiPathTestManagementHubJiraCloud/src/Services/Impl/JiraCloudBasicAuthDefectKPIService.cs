/*
 * Computes defect KPI data for the basic-auth Jira Cloud connector through the shared base
 * service, using this connector's API client and connector factories. Only the critical-defects
 * link differs from the base.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.Jira.Connector.Services.Impl;
using UiPath.TestManagementHub.Jira.Connector;

namespace UiPath.TestManagementHub.JiraCloud.Connector.Services.Impl
{
    public class JiraCloudBasicAuthDefectKPIService : JiraDefectKPIServiceBase
    {
        private readonly IFeatureFlagService _featureFlagService;

        public JiraCloudBasicAuthDefectKPIService(JiraCloudBasicAuthApiClientFactory jiraApiClientFactory, IJiraConnectionService jiraConnectionService,
            JiraCloudBasicAuthConnectorFactory jiraConnectorFactory,
            IMapper mapper,
            IFeatureFlagService featureFlagService)
            : base(jiraApiClientFactory, jiraConnectionService, jiraConnectorFactory, mapper)
            => _featureFlagService = featureFlagService;

        protected override string GetCriticalDefectsLink(JiraConnectionDto connection)
        {
            var jiraLink = base.GetCriticalDefectsLink(connection);
            // Appended with '&', so the base link is expected to already contain a query string,
            // which the atlOrigin parameter extends.
            return jiraLink + "&atlOrigin=YOUR_ATL_ORIGIN_ID";
        }
    }
}
