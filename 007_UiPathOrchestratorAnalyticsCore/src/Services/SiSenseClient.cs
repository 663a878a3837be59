using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Abp.Dependency;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Analytics.Core.Interfaces;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Requests;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses;
using UiPath.Orchestrator.Analytics.Core.Sisense;
using UiPath.Orchestrator.Core.Services.Settings;

namespace UiPath.Orchestrator.Analytics.Core.Services
{
    /// <summary>
    /// The reporting server's REST API at the address of the application setting
    /// Insights.Portal.BaseUrl (the routes of <see cref="SisenseApiHelper"/>), signed in as the
    /// portal's admin account (Insights.Portal.AdminUser and Insights.Portal.AdminPassword) with the
    /// bearer token its login answers; a refused token is renewed once. Cube queries and changes go
    /// to the cube manager's GraphQL endpoint. Any other answer than success throws
    /// <see cref="HttpRequestException"/>. One instance keeps its sign-in for all callers.
    /// </summary>
    public class SiSenseClient : ISiSenseClient, ISingletonDependency
    {
        private const string AddDatasetMutation = @"mutation addDataset($elasticubeOid: UUID!, $connection: ConnectionInput!, $tables: [TableInput!]!, $suggestedOid: UUID, $name: String) {
  dataset: addDataset(elasticubeOid: $elasticubeOid, connection: $connection, tables: $tables, suggestedOid: $suggestedOid, name: $name) {
    oid
  }
}";

        private readonly IUiSettingManager _settingManager;
        private readonly HttpClient _httpClient = new HttpClient();
        private string _token;

        public SiSenseClient(IUiSettingManager settingManager)
        {
            _settingManager = settingManager;
        }

        public async Task<string> GetUserIdAsync(string sisenseUserEmail)
            => (await SendAsync<JArray>(HttpMethod.Get, api => api.Users.Query("email", sisenseUserEmail))).FirstOrDefault()?.Value<string>("_id");

        public async Task<string> GetGroupIdAsync(string sisenseGroupName)
            => (await SendAsync<JArray>(HttpMethod.Get, api => api.Groups.Query("name", sisenseGroupName))).FirstOrDefault()?.Value<string>("_id");

        public async Task EditUserAsync(string sisenseUserId, string sisenseUserEmail, bool hasAnalyticsEditPermission, string cultureName)
            => await SendAsync<JToken>(HttpMethod.Patch, api => api.Users.WithId(sisenseUserId, false), await UserAsync(sisenseUserEmail, hasAnalyticsEditPermission, cultureName));

        public async Task<string> CreateUserAsync(string sisenseUserEmail, bool hasAnalyticsEditPermission, string cultureName)
            => (await SendAsync<JObject>(HttpMethod.Post, api => api.Users, await UserAsync(sisenseUserEmail, hasAnalyticsEditPermission, cultureName))).Value<string>("_id");

        public Task DeleteUserAsync(string sisenseUserId)
            => SendAsync<JToken>(HttpMethod.Delete, api => api.Users.WithId(sisenseUserId, false));

        public async Task<string[]> GetUserGroups(string sisenseUserId)
            => (await SendAsync<JObject>(HttpMethod.Get, api => api.Users.WithId(sisenseUserId, false)))["groups"]?.ToObject<string[]>();

        public Task DeleteUserFromGroup(string groupId, string sisenceUserId)
            => SendAsync<JToken>(HttpMethod.Delete, api => new Uri(api.GroupsV09.WithId(groupId), "users"), new[] { sisenceUserId });

        public Task AddUserToGroup(string sisenseGroupId, string sisenseUserId)
            => SendAsync<JToken>(HttpMethod.Post, api => new Uri(api.GroupsV09.WithId(sisenseGroupId), "users"), new[] { sisenseUserId });

        public async Task<string> GetSSOSharedSecretAsync()
            => (await SendAsync<JObject>(HttpMethod.Get, api => api.Settings)).Value<string>("sharedSecret");

        /// <summary>
        /// Each group is created with the edit permission that the map gives it.
        /// </summary>
        public Task<CreateGroupResponse[]> CreateGroupsBulkAsync(Dictionary<string, string> namePermissionMap)
            => SendAsync<CreateGroupResponse[]>(HttpMethod.Post, api => new Uri(api.Groups, "bulk"),
                namePermissionMap.Select(group => new { name = group.Key, editPermission = bool.TryParse(group.Value, out var edit) && edit }).ToArray());

        public Task<GetElasticubesResponse[]> GetElasticubesAsync()
            => SendAsync<GetElasticubesResponse[]>(HttpMethod.Get, api => new Uri(api.Elasticubes, "getElasticubes"));

        public Task<GetDatasetsResponse[]> GetDatasetsAsync()
            => SendAsync<GetDatasetsResponse[]>(HttpMethod.Get, api => api.Datasets);

        public async Task<string> AddDatasetToElasticubeAsync(AddDatasetToElasticubeRequest addDatasetRequest)
            => (await GraphQlAsync(new { query = AddDatasetMutation, operationName = "addDataset", variables = addDatasetRequest.Parameters }))["dataset"]?.Value<string>("oid");

        public Task<DatasetConnection> GetConnectionById(string connectionId)
            => SendAsync<DatasetConnection>(HttpMethod.Get, api => api.Connection.WithId(connectionId, false));

        public Task<ConnectionSchemaResponse> GetLiveConnectionSchemaAsync(string provider, string table, string schema, TableSchemaDetailsConnection connection)
            => SendAsync<ConnectionSchemaResponse>(HttpMethod.Post, api => new Uri(api.LiveConnection, "table_schema_details"), new TableSchemaDetailsRequest
            {
                Provider = provider,
                ConnectionData = new TableSchemaDetailsConnectionData { Connection = connection, Provider = provider, Schema = schema, Table = table },
            });

        public Task BuildElasticubeAsync(string elasticubeOid)
            => SendAsync<JToken>(HttpMethod.Post, api => new Uri(api.Elasticubes.WithId(elasticubeOid), "startBuild"));

        public async Task<string> GetDatasetIdByFullName(string fullName)
            => (await SendAsync<JArray>(HttpMethod.Get, api => api.Datasets.Query("fullname", fullName))).FirstOrDefault()?.Value<string>("_id");

        public Task SetTableBuildBehaviorAsync(string elasticubeOid, string tableOid, TableBuildBehavior buildBehavior)
            => GraphQlAsync(new SetTableBuildBehaviorRequest(elasticubeOid, tableOid, buildBehavior));

        public async Task<Elasticube> GetElasticubeByOidAsync(string elasticubeOid)
            => (await GraphQlAsync(new ElasticubeByOidRequest(elasticubeOid)))["elasticube"]?.ToObject<Elasticube>();

        public Task<GetTablesForDatasetResponse[]> GetTablesForDatasetAsync(string datasetId)
            => SendAsync<GetTablesForDatasetResponse[]>(HttpMethod.Get, api => new Uri(api.Datasets.WithId(datasetId), "tables"));

        public Task<GetDataSourceResponse[]> GetDataSourceAsync(string serverName)
            => SendAsync<GetDataSourceResponse[]>(HttpMethod.Get, api => new Uri(api.Servers.WithId(serverName), "status"));

        public async Task<GetBuildLogResponse[]> GetBuildLogAsync(string elasticubeOid)
            => (await GraphQlAsync(new GetBuildLogRequest { Parameters = new GetBuildLogRequestParameters { ElasticubeOid = elasticubeOid } }))["getRecentBuildLogs"]?.ToObject<GetBuildLogResponse[]>();

        /// <summary>
        /// The user's role follows the edit permission; the culture becomes the user's language.
        /// </summary>
        private async Task<object> UserAsync(string email, bool hasAnalyticsEditPermission, string cultureName)
        {
            var role = await SendAsync<JObject>(HttpMethod.Get, api => api.Roles.WithId(hasAnalyticsEditPermission ? "contributor" : "consumer", false));
            return new { email, roleId = role.Value<string>("_id"), preferences = new { language = cultureName } };
        }

        /// <summary>
        /// The "data" of the cube manager's answer; its "errors" fail the call.
        /// </summary>
        private async Task<JToken> GraphQlAsync(object request)
        {
            var answer = await SendAsync<JObject>(HttpMethod.Post, api => api.Ecm, request);
            if (answer["errors"] is JArray { Count: > 0 } errors)
            {
                throw new HttpRequestException(errors.ToString(Formatting.None));
            }

            return answer["data"];
        }

        private async Task<T> SendAsync<T>(HttpMethod method, Func<SisenseApiHelper, Uri> address, object body = null)
        {
            var api = new SisenseApiHelper(await _settingManager.GetSettingValueAsync("Insights.Portal.BaseUrl"));
            using var response = await SendSignedInAsync(method, address(api), body, api);
            var content = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"{(int)response.StatusCode} {method} {response.RequestMessage?.RequestUri}: {content}", null, response.StatusCode);
            }

            return string.IsNullOrEmpty(content) ? default : JsonConvert.DeserializeObject<T>(content);
        }

        private async Task<HttpResponseMessage> SendSignedInAsync(HttpMethod method, Uri address, object body, SisenseApiHelper api)
        {
            var token = _token ?? await SignInAsync(api);
            var response = await _httpClient.SendAsync(Request(method, address, body, token));
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                response.Dispose();
                response = await _httpClient.SendAsync(Request(method, address, body, await SignInAsync(api)));
            }

            return response;
        }

        private async Task<string> SignInAsync(SisenseApiHelper api)
        {
            using var login = await _httpClient.PostAsync(api.Login, new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["username"] = await _settingManager.GetSettingValueAsync("Insights.Portal.AdminUser"),
                ["password"] = await _settingManager.GetSettingValueAsync("Insights.Portal.AdminPassword"),
            }));
            var content = await login.Content.ReadAsStringAsync();
            if (!login.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"{(int)login.StatusCode} login: {content}", null, login.StatusCode);
            }

            return _token = JObject.Parse(content).Value<string>("access_token");
        }

        private static HttpRequestMessage Request(HttpMethod method, Uri address, object body, string token)
        {
            var request = new HttpRequestMessage(method, address);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            return request;
        }
    }
}
