/*
 * Counts defect records in a ServiceNow connection's rm_defect table to produce KPI figures.
 * GetDefectKPIsAsync loads the stored connection and decrypts its password to build one API
 * client. It then starts five count queries on that client at once and waits for all of them
 * before filling the result DTO. Each count is the length of the record array the table query
 * returns. JSON, URL and HTTP failures are rethrown as ConnectorDefectKPIException.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Exceptions;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.ServiceNow.Api;
using UiPath.TestManagementHub.ServiceNow.Api.Abstractions.DTOs;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl
{
    public class ServiceNowDefectKPIService : IDefectKPIService
    {
        public static readonly string GetAllDefectsQuery = "sysparm_query=";
        /// <summary>
        /// The open and closed filters are complements on the state field: open excludes the values
        /// 3 and 7, and closed matches exactly those two.
        /// </summary>
        public static readonly string GetAllOpenDefectsQuery = $"{GetAllDefectsQuery}state" + $"NOT IN{"3"},{"7"}";
        public static readonly string GetAllClosedDefectsQuery = $"{GetAllDefectsQuery}state" + $"IN{"3"},{"7"}";
        /// <summary>
        /// Critical and moderate narrow the open filter with '^', the ServiceNow encoded-query AND,
        /// so one takes priority equal to 1 and the other takes every other priority.
        /// </summary>
        public static readonly string GetAllCriticalOpenDefectsQuery = $"{GetAllOpenDefectsQuery}^priority=1";
        public static readonly string GetAllModerateOpenDefectsQuery = $"{GetAllOpenDefectsQuery}^priority!=1";

        private readonly IServiceNowConnectionService _connectionService;
        private readonly IServiceNowConfigurationService _configurationService;
        private readonly IServiceNowApiClientFactory _clientFactory;

        public ServiceNowDefectKPIService(
            IServiceNowConnectionService connectionService,
            IServiceNowConfigurationService configurationService,
            IServiceNowApiClientFactory clientFactory)
        {
            // These null checks make construction fail at once, so a missing dependency never
            // surfaces later at the first KPI request.
            _connectionService = connectionService ?? throw new ArgumentNullException(nameof(connectionService));
            _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
            _clientFactory = clientFactory ?? throw new ArgumentNullException(nameof(clientFactory));
        }

        public string ConnectorType => "ServiceNow";

        public async Task<KPIConnectorDefectsDto> GetDefectKPIsAsync(Guid connectionId)
        {
            var connection = await _connectionService.GetByIdAsync(connectionId);
            // The client is built once here and shared by all five count queries below.
            var client = await GetClientForConnectionAsync(connection);
            // These calls start their queries without awaiting, so the five requests run
            // concurrently. If any of them fails, awaiting WhenAll throws and no DTO is returned.
            var totalDefects = GetAllDefectsAsync(client);
            var criticalDefects = GetCriticalOpenDefectsAsync(client);
            var moderateDefects = GetModerateOpenDefectsAsync(client);
            var openDefects = GetOpenDefectsAsync(client);
            var closedDefects = GetClosedDefectsAsync(client);
            await Task.WhenAll(totalDefects, criticalDefects, moderateDefects, openDefects, closedDefects);
            return new KPIConnectorDefectsDto
            {
                Status = ConnectorKPIStatus.Success,
                TotalDefects = await totalDefects,
                CriticalDefects = await criticalDefects,
                ModerateDefects = await moderateDefects,
                OpenDefects = await openDefects,
                ClosedDefects = await closedDefects,
                CriticalDefectsLink = GetCriticalDefectsLinkAsync(connection)
            };
        }

        private async Task<int> GetAllDefectsAsync(IServiceNowApiClient client) => await ExecuteQueryAsync(client, GetAllDefectsQuery);

        private async Task<int> GetCriticalOpenDefectsAsync(IServiceNowApiClient client) => await ExecuteQueryAsync(client, GetAllCriticalOpenDefectsQuery);

        private async Task<int> GetModerateOpenDefectsAsync(IServiceNowApiClient client) => await ExecuteQueryAsync(client, GetAllModerateOpenDefectsQuery);

        private async Task<int> GetClosedDefectsAsync(IServiceNowApiClient client) => await ExecuteQueryAsync(client, GetAllClosedDefectsQuery);

        private async Task<int> GetOpenDefectsAsync(IServiceNowApiClient client) => await ExecuteQueryAsync(client, GetAllOpenDefectsQuery);

        /// <summary>
        /// Builds a table view URL for rm_defect from the server URL alone; no query or request is
        /// involved.
        /// </summary>
        private string GetCriticalDefectsLinkAsync(ServiceNowConnectionDto connection)
        => ServiceNowServiceHelper.CreateViewUrl(connection.ServerUrl, "rm_defect");

        private async Task<int> ExecuteQueryAsync(IServiceNowApiClient client, string query)
        {
            // With a null client the count is reported as 0 instead of raising an error.
            if (client == null)
                return 0;

            try
            {
                // The count is the number of records returned. For example, 12 matching records
                // give 12, and a null result gives 0.
                var entities = await client.QueryTableAsync("rm_defect", query);
                return entities?.Length ?? 0;
            }
            catch (JsonReaderException jEx)
            {
                // A response that cannot be read as JSON is mapped to the wrong-server-URL
                // validation code.
                throw new ConnectorDefectKPIException(ErrorCodes.Validation_ServiceNow_ServerUrl_Wrong, jEx);
            }
            catch (UriFormatException uriExc)
            {
                throw new ConnectorDefectKPIException(ErrorCodes.Validation_ServerUrl_Malformed, uriExc);
            }
            catch (HttpClientApiException e)
            {
                // HTTP client failures keep their own message rather than getting a fixed error
                // code.
                throw new ConnectorDefectKPIException(e.Message, e);
            }
        }

        /// <summary>
        /// The stored password is passed through DecryptPasswordAsync before the client is created,
        /// so every client gets the decrypted value.
        /// </summary>
        private async Task<IServiceNowApiClient> GetClientForConnectionAsync(ServiceNowConnectionDto serviceNowConnection)
        {
            var url = serviceNowConnection.ServerUrl;
            var password = await _configurationService.DecryptPasswordAsync(serviceNowConnection.Password);
            var userName = serviceNowConnection.UserName;

            return _clientFactory.CreateApiClient(url, userName, password);
        }
    }
}
