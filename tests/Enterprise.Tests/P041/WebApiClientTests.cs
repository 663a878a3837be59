using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using Xunit;

namespace Enterprise.Tests.P041
{
    /// <summary>
    /// Stands at the end of the client's handler chain: keeps the request that reached it and
    /// answers with the given status and content.
    /// </summary>
    internal sealed class ServiceHandler : DelegatingHandler
    {
        private readonly HttpStatusCode status;
        private readonly Func<HttpContent> content;

        public ServiceHandler(string json, HttpStatusCode status = HttpStatusCode.OK)
            : this(() => new StringContent(json ?? string.Empty, Encoding.UTF8, "application/json"), status)
        {
        }

        public ServiceHandler(Func<HttpContent> content, HttpStatusCode status = HttpStatusCode.OK)
        {
            this.content = content;
            this.status = status;
        }

        public HttpRequestMessage Request { get; private set; }

        public string RequestBody { get; private set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Request = request;
            RequestBody = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
            return new HttpResponseMessage(status) { Content = content(), RequestMessage = request };
        }

        public string Header(string name) => Request.Headers.TryGetValues(name, out var values) ? string.Join(",", values) : null;
    }

    public class WebApiClientTests
    {
        private static readonly Uri Service = new Uri("http://service.test/tenant");

        [Fact]
        public void Client18_4_SubmitHeartbeat_PostsTheHeartbeatsAndReadsTheCommands()
        {
            var handler = new ServiceHandler("[{\"command\":\"Stop\",\"jobKey\":\"j1\"}]");
            var client = new UiPath.Web.Client18_4.WebApiClient(Service, null, handler);
            var heartbeat = new UiPath.Web.Client18_4.Models.HeartbeatDto { AdditionalProperties = new Dictionary<string, object> { ["robotKey"] = "r1" } };

            var commands = UiPath.Web.Client18_4.RobotsServiceExtensions.SubmitHeartbeat(client.RobotsService, new[] { heartbeat });

            Assert.Equal(HttpMethod.Post, handler.Request.Method);
            Assert.Equal("http://service.test/tenant/api/RobotsService/SubmitHeartbeat", handler.Request.RequestUri.AbsoluteUri);
            Assert.Equal("[{\"robotKey\":\"r1\"}]", handler.RequestBody);
            Assert.Equal("Stop", commands.Single().AdditionalProperties["command"].ToString());
        }

        [Fact]
        public void Client18_4_QueueTransaction_StartsAndSetsTheResultOfItsItem()
        {
            var handler = new ServiceHandler("{\"Id\":42,\"Status\":\"InProgress\"}");
            var client = new UiPath.Web.Client18_4.WebApiClient(Service, null, handler);

            var item = UiPath.Web.Client18_4.QueuesExtensions.StartTransaction(client.Queues, new UiPath.Web.Client18_4.Models.StartTransactionParameters());

            Assert.Equal("http://service.test/tenant/odata/Queues/StartTransaction", handler.Request.RequestUri.AbsoluteUri);
            Assert.Equal("{}", handler.RequestBody);
            Assert.Equal("42", item.AdditionalProperties["Id"].ToString());

            UiPath.Web.Client18_4.QueuesExtensions.SetTransactionResultById(client.Queues, 42,
                new UiPath.Web.Client20_4.Models.SetTransactionParameters(new UiPath.Web.Client20_4.Models.TransactionResultDto()));

            Assert.Equal(HttpMethod.Post, handler.Request.Method);
            Assert.Equal("http://service.test/tenant/odata/Queues(42)/SetTransactionResult", handler.Request.RequestUri.AbsoluteUri);
            Assert.Equal("{\"transactionResult\":{}}", handler.RequestBody);
        }

        [Fact]
        public async Task Client19_4_BulkAddQueueItems_WithoutItsParameters_FailsBeforeSending()
        {
            var handler = new ServiceHandler("{}");
            var client = new UiPath.Web.Client19_4.WebApiClient(Service, null, handler);

            var ex = await Assert.ThrowsAsync<ValidationException>(() => UiPath.Web.Client19_4.QueuesExtensions.BulkAddQueueItemsAsync(client.Queues, null));

            Assert.Equal("bulkAddQueueItemsParameters", ex.Target);
            Assert.Null(handler.Request);
        }

        [Fact]
        public void Client19_10_UploadScreenshot_SendsTheFileAndKeysAsAForm()
        {
            var handler = new ServiceHandler((string)null);
            var client = new UiPath.Web.Client19_10.WebApiClient(Service, null, handler);

            UiPath.Web.Client19_10.RobotsServiceExtensions.UploadScreenshot(client.RobotsService, new MemoryStream(Encoding.ASCII.GetBytes("PNGDATA")), "robot-1", "job-1");

            Assert.Equal("http://service.test/tenant/api/RobotsService/UploadScreenshot", handler.Request.RequestUri.AbsoluteUri);
            Assert.StartsWith("multipart/form-data", handler.Request.Content.Headers.ContentType.ToString());
            Assert.Contains("PNGDATA", handler.RequestBody);
            Assert.Contains("name=robotKey", handler.RequestBody);
            Assert.Contains("robot-1", handler.RequestBody);
            Assert.Contains("job-1", handler.RequestBody);
        }

        [Fact]
        public void Client19_10_Maintenance_StartSendsThePhaseAndGetReadsTheSetting()
        {
            var handler = new ServiceHandler("{\"State\":\"Draining\"}");
            var client = new UiPath.Web.Client19_10.WebApiClient(Service, null, handler);

            UiPath.Web.Client19_10.MaintenanceExtensions.Start(client.Maintenance, "Draining", force: true, killJobs: false);

            Assert.Equal(HttpMethod.Post, handler.Request.Method);
            Assert.Equal("/tenant/api/Maintenance/Start", handler.Request.RequestUri.AbsolutePath);
            Assert.Equal("?phase=Draining&force=true&killJobs=false", handler.Request.RequestUri.Query);

            var setting = UiPath.Web.Client19_10.MaintenanceExtensions.Get(client.Maintenance);

            Assert.Equal(HttpMethod.Get, handler.Request.Method);
            Assert.Equal("Draining", setting.AdditionalProperties["State"].ToString());
        }

        [Fact]
        public void Client20_4_GetRobotsStateCounts_SendsTheFiltersAndTheFolderHeader()
        {
            var handler = new ServiceHandler("{\"countTotal\":5,\"countBusy\":2}");
            var client = new UiPath.Web.Client20_4.WebApiClient(Service, null, handler);

            var counts = UiPath.Web.Client20_4.RobotsMonitoringExtensions.GetRobotsStateCounts(client.RobotsMonitoring, 1, 5, 60, new List<long?> { 3, 4 }, 7);

            Assert.Equal(HttpMethod.Get, handler.Request.Method);
            Assert.Equal("/tenant/api/RobotsMonitoring/GetRobotsStateCounts", handler.Request.RequestUri.AbsolutePath);
            Assert.Equal("?filters.robotType=1&filters.environmentId=5&filters.timeFrameMinutes=60&filters.entityIds=3&filters.entityIds=4", handler.Request.RequestUri.Query);
            Assert.Equal("7", handler.Header("X-UIPATH-OrganizationUnitId"));
            Assert.Equal(5, counts.CountTotal);
            Assert.Equal(2, counts.CountBusy);
        }

        [Fact]
        public async Task Client20_4_GetRobotsHealthState_ValidatesTheFiltersBeforePostingThem()
        {
            var handler = new ServiceHandler("{\"data\":[{\"entityId\":9}],\"total\":1}");
            var client = new UiPath.Web.Client20_4.WebApiClient(Service, null, handler);

            await Assert.ThrowsAsync<ValidationException>(() => UiPath.Web.Client20_4.RobotsMonitoringExtensions.GetRobotsHealthStateAsync(
                client.RobotsMonitoring, new UiPath.Web.Client20_4.Models.RobotsMonitoringFilters(environmentId: 0)));
            Assert.Null(handler.Request);

            var health = UiPath.Web.Client20_4.RobotsMonitoringExtensions.GetRobotsHealthState(
                client.RobotsMonitoring, new UiPath.Web.Client20_4.Models.RobotsMonitoringFilters(environmentId: 2));

            Assert.Equal(HttpMethod.Post, handler.Request.Method);
            Assert.Contains("\"environmentId\":2", handler.RequestBody);
            Assert.Equal(1, health.Total);
            Assert.Equal("9", health.Data.Single().AdditionalProperties["entityId"].ToString());
        }

        [Fact]
        public void Client20_4_GetRobotsTable_SendsThePagingEnumsAsTheirNames()
        {
            var handler = new ServiceHandler("{\"data\":[{\"robotName\":\"R\"}],\"total\":1}");
            var client = new UiPath.Web.Client20_4.WebApiClient(Service, null, handler);

            var page = UiPath.Web.Client20_4.RobotsMonitoringExtensions.GetRobotsTable(client.RobotsMonitoring,
                pagingorderBy: UiPath.Web.Client20_4.Models.RobotSortingPaginationFilterOrderBy.RobotName,
                pagingdirection: UiPath.Web.Client20_4.Models.RobotSortingPaginationFilterDirection.Desc, pagingpageSize: 10);

            Assert.Equal("?paging.orderBy=RobotName&paging.direction=Desc&paging.pageSize=10", handler.Request.RequestUri.Query);
            Assert.Equal(1, page.Total);
            Assert.Equal("R", page.Data.Single().AdditionalProperties["robotName"].ToString());
        }

        [Fact]
        public void Client20_4_DataRetentionPolicies_QueriesTheCollectionAndAddressesOneItem()
        {
            var handler = new ServiceHandler("{\"value\":[{\"Id\":3}]}");
            var client = new UiPath.Web.Client20_4.WebApiClient(Service, null, handler);

            var policies = UiPath.Web.Client20_4.DataRetentionPoliciesExtensions.Get(client.DataRetentionPolicies, filter: "Id eq 3", top: 5, count: true);

            Assert.Equal("/tenant/odata/DataRetentionPolicies", handler.Request.RequestUri.AbsolutePath);
            Assert.Equal("?$filter=Id%20eq%203&$top=5&$count=true", handler.Request.RequestUri.Query);
            Assert.Equal("3", policies.Value.Single().AdditionalProperties["Id"].ToString());

            UiPath.Web.Client20_4.DataRetentionPoliciesExtensions.DeleteById(client.DataRetentionPolicies, 3, "\"v1\"");

            Assert.Equal(HttpMethod.Delete, handler.Request.Method);
            Assert.Equal("http://service.test/tenant/odata/DataRetentionPolicies(3)", handler.Request.RequestUri.AbsoluteUri);
            Assert.Equal("\"v1\"", handler.Header("If-Match"));
        }

        [Fact]
        public void Client20_4_GetPersistentJob_ReturnsTheContentAsAStream()
        {
            var handler = new ServiceHandler(() => new ByteArrayContent(new byte[] { 1, 2, 3 }));
            var client = new UiPath.Web.Client20_4.WebApiClient(Service, null, handler);
            var id = Guid.NewGuid();

            using var stream = UiPath.Web.Client20_4.RobotsServiceExtensions.GetPersistentJob(client.RobotsService, id, 2);
            var copy = new MemoryStream();
            stream.CopyTo(copy);

            Assert.Equal(HttpMethod.Get, handler.Request.Method);
            Assert.Equal($"?persistenceId={id}&resumeVersion=2", handler.Request.RequestUri.Query);
            Assert.Equal(new byte[] { 1, 2, 3 }, copy.ToArray());
        }

        [Fact]
        public void Client20_4_AnErrorStatus_ThrowsTheOperationExceptionWithTheAnswer()
        {
            var handler = new ServiceHandler("{\"message\":\"Robot not found\"}", HttpStatusCode.NotFound);
            var client = new UiPath.Web.Client20_4.WebApiClient(Service, null, handler);

            var ex = Assert.Throws<HttpOperationException>(() => UiPath.Web.Client20_4.RobotsServiceExtensions.BeginSession(client.RobotsService, new UiPath.Web.Client20_4.Models.RobotIdentifier()));

            Assert.Equal(HttpStatusCode.NotFound, ex.Response.StatusCode);
            Assert.Contains("Robot not found", ex.Response.Content);
            Assert.Equal("{}", ex.Request.Content);
        }

        [Fact]
        public async Task Client20_4_AnAnswerThatIsNotJson_ThrowsASerializationException()
        {
            var handler = new ServiceHandler("<html>sign in</html>");
            var client = new UiPath.Web.Client20_4.WebApiClient(Service, null, handler);

            var ex = await Assert.ThrowsAsync<SerializationException>(() => UiPath.Web.Client20_4.TranslationsExtensions.GetTranslationsAsync(client.Translations, "en"));

            Assert.Equal("<html>sign in</html>", ex.Content);
        }

        [Fact]
        public async Task Client20_4_Token_CredentialsAndCustomHeadersReachTheRequest()
        {
            var handler = new ServiceHandler("{\"access_token\":\"t0k\",\"expires_in\":3600}");
            var client = new UiPath.Web.Client20_4.WebApiClient(Service, new TokenCredentials("secret"), handler);
            var headers = new Dictionary<string, List<string>> { ["X-Trace"] = new List<string> { "abc" } };

            using var response = await client.Token.PostWithHttpMessagesAsync("robot", "s3", "client_credentials", "OR.Robots", headers);

            Assert.Equal("Bearer secret", handler.Header("Authorization"));
            Assert.Equal("abc", handler.Header("X-Trace"));
            Assert.Equal("", handler.Request.RequestUri.Query);
            Assert.Contains("name=clientSecret\r\n\r\ns3", handler.RequestBody);
            Assert.Equal("t0k", response.Body.AdditionalProperties["access_token"].ToString());
        }

        [Fact]
        public void Client20_10_Heartbeat_PostsThePayloadWithItsStatesAsNames()
        {
            var handler = new ServiceHandler("{\"isLicenseExpired\":false}");
            var client = new UiPath.Web.Client20_10.WebApiClient(Service, null, handler);
            var payload = new UiPath.Web.Client20_10.Models.HeartbeatPayload(
                new List<UiPath.Web.Client20_10.Models.HeartbeatDto> { new UiPath.Web.Client20_10.Models.HeartbeatDto(UiPath.Web.Client20_10.Models.HeartbeatDtoRobotState.Busy) },
                UiPath.Web.Client20_10.Models.HeartbeatPayloadCommandState.Pending);

            var response = UiPath.Web.Client20_10.RobotsServiceExtensions.Heartbeat(client.RobotsService, payload);

            Assert.Equal("/tenant/api/RobotsService/Heartbeat", handler.Request.RequestUri.AbsolutePath);
            Assert.Equal("{\"heartbeats\":[{\"robotState\":\"Busy\"}],\"commandState\":\"Pending\"}", handler.RequestBody);
            Assert.Equal("False", response.AdditionalProperties["isLicenseExpired"].ToString());
        }

        [Fact]
        public void Client20_10_GetJobsCounts_GoesThroughTheJobsMonitoringGroup()
        {
            var handler = new ServiceHandler("{\"countRunning\":4}");
            var client = new UiPath.Web.Client20_10.WebApiClient(Service, null, handler);

            var counts = UiPath.Web.Client20_10.JobsMonitoringExtensions.GetJobsCounts(client.JobsMonitoring, filtersincludeSubfolders: true, filterstimeFrameMinutes: 30);

            Assert.Equal("/tenant/api/JobsMonitoring/GetJobsCounts", handler.Request.RequestUri.AbsolutePath);
            Assert.Equal("?filters.includeSubfolders=true&filters.timeFrameMinutes=30", handler.Request.RequestUri.Query);
            Assert.Equal("4", counts.AdditionalProperties["countRunning"].ToString());
        }

        [Fact]
        public void Client20_10_GetTables_ReadsTablesWithReadOnlyFields()
        {
            var handler = new ServiceHandler("[{\"name\":\"Robots\",\"schema\":\"dbo\",\"columns\":[{\"name\":\"Id\"}]}]");
            var client = new UiPath.Web.Client20_10.WebApiClient(Service, null, handler);

            var table = UiPath.Web.Client20_10.ManagementExtensions.GetTables(client.Management).Single();

            Assert.Equal(HttpMethod.Get, handler.Request.Method);
            Assert.Equal("Robots", table.Name);
            Assert.Equal("dbo", table.Schema);
            Assert.Equal("Id", table.Columns.Single().AdditionalProperties["name"].ToString());
        }

        [Fact]
        public async Task Client20_10_Media_UploadsAFileAndDownloadsItByKey()
        {
            var key = Guid.NewGuid();
            var handler = new ServiceHandler($"{{\"key\":\"{key}\",\"name\":\"a.txt\"}}");
            var client = new UiPath.Web.Client20_10.WebApiClient(Service, null, handler);

            var file = await UiPath.Web.Client20_10.MediaExtensions.UploadFileAsync(client.Media, new MemoryStream(Encoding.ASCII.GetBytes("hello")));

            Assert.Equal("/tenant/api/Media/UploadFile", handler.Request.RequestUri.AbsolutePath);
            Assert.Contains("hello", handler.RequestBody);
            Assert.Equal(key, file.Key);
            Assert.Equal("a.txt", file.Name);

            await UiPath.Web.Client20_10.MediaExtensions.DownloadFileAsync(client.Media, file.Key);

            Assert.Equal(HttpMethod.Get, handler.Request.Method);
            Assert.Equal($"?key={key}", handler.Request.RequestUri.Query);
        }

        [Fact]
        public async Task Client20_10_LicensesNamedUser_SendsTheRobotTypeByName()
        {
            var handler = new ServiceHandler("{\"value\":[{\"UserName\":\"ann\"}]}");
            var client = new UiPath.Web.Client20_10.WebApiClient(Service, null, handler);

            using var response = await client.LicensesNamedUser.GetLicensesNamedUserByRobottypeWithHttpMessagesAsync(UiPath.Web.Client20_10.Models.RobotType.Unattended, top: 1);

            Assert.Equal("/tenant/odata/LicensesNamedUser/GetLicensesNamedUserByRobottype", handler.Request.RequestUri.AbsolutePath);
            Assert.Equal("?robotType=Unattended&$top=1", handler.Request.RequestUri.Query);
            Assert.Equal("ann", response.Body.Value.Single().AdditionalProperties["UserName"].ToString());
        }

        [Fact]
        public void Client20_10_EnqueueBackgroundTasks_SendsAnUnnamedQueueAsItsNumber()
        {
            var handler = new ServiceHandler("17");
            var client = new UiPath.Web.Client20_10.WebApiClient(Service, null, handler);

            var id = UiPath.Web.Client20_10.TestSupportExtensions.EnqueueBackgroundTasks(client.TestSupport, "Cleanup", 1, (UiPath.Web.Client20_10.Models.BackgroundTaskQueueName)2, "{}");

            Assert.Equal("?handlerName=Cleanup&tenantId=1&backgroundTaskQueue=2&argsJson=%7B%7D", handler.Request.RequestUri.Query);
            Assert.Equal(17L, id);
        }
    }
}
