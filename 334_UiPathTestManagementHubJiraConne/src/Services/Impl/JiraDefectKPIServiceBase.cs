using System;
using AutoMapper;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Exceptions;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Jira.Connector.Services.Impl
{
    public abstract class JiraDefectKPIServiceBase : IDefectKPIService
    {
        private readonly IJiraApiClientFactory _jiraApiClientFactory;
        private readonly IJiraConnectionService _jiraConnectionService;
        private readonly IJiraConnectorFactory _jiraConnectorFactory;
        private readonly IMapper _mapper;

        protected JiraDefectKPIServiceBase(IJiraApiClientFactory jiraApiClientFactory, IJiraConnectionService jiraConnectionService, IJiraConnectorFactory jiraConnectorFactory, IMapper mapper)
        {
            _jiraApiClientFactory = jiraApiClientFactory ?? throw new ArgumentNullException(nameof(jiraApiClientFactory));
            _jiraConnectionService = jiraConnectionService ?? throw new ArgumentNullException(nameof(jiraConnectionService));
            _jiraConnectorFactory = jiraConnectorFactory ?? throw new ArgumentNullException(nameof(jiraConnectorFactory));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public string ConnectorType => _jiraConnectorFactory.Get().Name;

        public async Task<KPIConnectorDefectsDto> GetDefectKPIsAsync(Guid connectionId)
        {
            var connection = await _jiraConnectionService.GetByIdAsync(connectionId);

            var totalDefectsTask = GetAllDefectsAsync(connection);
            var criticalDefectsTask = GetCriticalOpenDefectsAsync(connection);
            var moderateDefectsTask = GetModerateOpenDefectsAsync(connection);
            var openDefectsTask = GetOpenDefectsAsync(connection);
            var closedDefectsTask = GetClosedDefectsAsync(connection);

            // All five queries run concurrently. If any one fails, WhenAll faults and the method
            // throws, so a Connected result is returned only when every count succeeded.
            await Task.WhenAll(totalDefectsTask, criticalDefectsTask, moderateDefectsTask, openDefectsTask, closedDefectsTask);

            return new KPIConnectorDefectsDto
            {
                Status = ConnectorKPIStatus.Success,
                TotalDefects = await totalDefectsTask,
                CriticalDefects = await criticalDefectsTask,
                ModerateDefects = await moderateDefectsTask,
                OpenDefects = await openDefectsTask,
                ClosedDefects = await closedDefectsTask,
                CriticalDefectsLink = GetCriticalDefectsLink(connection)
            };
        }

        private Task<int> GetAllDefectsAsync(JiraConnectionDto connection)
            => GetDefectCountAsync(connection, CreateDefectCountModel(connection));

        /// <summary>
        /// Critical means priority equal to Highest and status not equal to Closed. This matches
        /// the JQL built in GetCriticalDefectsLink, so the link shows the same set that is counted.
        /// </summary>
        private async Task<int> GetCriticalOpenDefectsAsync(JiraConnectionDto connection)
        {
            var requestModel = CreateDefectCountModel(connection);
            requestModel.Priority = "Highest";
            requestModel.Status = "Closed";
            requestModel.StatusEqual = false;

            return await GetDefectCountAsync(connection, requestModel);
        }

        /// <summary>
        /// Moderate is the complement of critical among open defects: priority not Highest and
        /// status not Closed. Critical plus moderate should therefore add up to the open count,
        /// unless issues without a priority are handled differently by GetDefectCount.
        /// </summary>
        private async Task<int> GetModerateOpenDefectsAsync(JiraConnectionDto connection)
        {
            var requestModel = CreateDefectCountModel(connection);
            requestModel.Priority = "Highest";
            requestModel.PriorityEqual = false;
            requestModel.Status = "Closed";
            requestModel.StatusEqual = false;

            return await GetDefectCountAsync(connection, requestModel);
        }

        private async Task<int> GetClosedDefectsAsync(JiraConnectionDto connection)
        {
            var requestModel = CreateDefectCountModel(connection);
            requestModel.Status = "Closed";

            return await GetDefectCountAsync(connection, requestModel);
        }

        /// <summary>
        /// Open is defined as any status other than Closed, so issues in states like Resolved or
        /// Done still count as open. Open plus closed therefore covers the same set as the total.
        /// </summary>
        private async Task<int> GetOpenDefectsAsync(JiraConnectionDto connection)
        {
            var requestModel = CreateDefectCountModel(connection);
            requestModel.Status = "Closed";
            requestModel.StatusEqual = false;

            return await GetDefectCountAsync(connection, requestModel);
        }

        protected virtual string GetCriticalDefectsLink(JiraConnectionDto connection)
        {
            // ProjectKey and DefectType are inserted as they are, without quoting.
            var query = $"project = {connection.ProjectKey} AND type = {connection.DefectType} AND status != Closed AND priority = Highest";

            // WebUrl takes precedence when it is non-empty; otherwise the link falls back to
            // ServerUrl.
            var baseUrl = !string.IsNullOrEmpty(connection.WebUrl) ? connection.WebUrl : connection.ServerUrl;
            return baseUrl.CombineAsUrlPath("issues/?jql=" + query);
        }

        /// <summary>
        /// Each query gets a fresh model, so the filters set by one count never carry over into
        /// another.
        /// </summary>
        private DefectCountModel CreateDefectCountModel(JiraConnectionDto connection)
            => new DefectCountModel(connection.Type, connection.ProjectKey, connection.DefectType);

        /// <summary>
        /// Every count creates its own API client from the mapped connection, so the five parallel
        /// queries share no client state. Only HttpClientApiException is wrapped as
        /// ConnectorDefectKPIException; other exceptions propagate unchanged.
        /// </summary>
        private async Task<int> GetDefectCountAsync(JiraConnectionDto connection, DefectCountModel model)
        {
            try
            {
                var apiClient = _jiraApiClientFactory.CreateJiraApiClient(_mapper.Map<JiraConfiguration>(connection));
                return await apiClient.GetDefectCount(model);
            }
            catch (HttpClientApiException hcaex)
            {
                throw new ConnectorDefectKPIException(hcaex.Message, hcaex);
            }
        }
    }
}
