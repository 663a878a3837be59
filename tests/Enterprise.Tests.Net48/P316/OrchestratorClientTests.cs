using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.DocumentUnderstanding.Persistence;
using Xunit;

namespace Enterprise.Tests.P316
{
    public class OrchestratorClientTests
    {
        internal static OrchestratorClient Client(FakeServer server, IRequestAuthentication authentication = null,
            IDictionary<string, string> headers = null, int timeoutMs = 30000) =>
            new OrchestratorClient(new Uri(server.Url + "orchestrator_"),
                authentication ?? new RobotKeyAuthentication("robot-key"),
                TimeSpan.FromMilliseconds(timeoutMs), headers);

        [Fact]
        public async Task Bucket_is_found_by_name_with_the_robot_key_and_the_clients_headers()
        {
            using var server = new FakeServer(r => FakeServer.Json(200,
                "{\"value\":[{\"Name\":\"a'b\",\"Identifier\":\"6f1c2a8e-0000-4000-8000-000000000001\",\"Options\":\"ReadOnly\",\"Id\":42}]}"));
            var client = Client(server, headers: new Dictionary<string, string>
            {
                ["X-UIPATH-FolderPath-Encoded"] = "QQA=",
                ["Authorization"] = "Basic replaced"
            });

            var id = await client.GetBucketIdByNameAsync("a'b");

            Assert.Equal(42, id);
            var request = server.Requests[0];
            Assert.Equal(("GET", "/orchestrator_/odata/Buckets"), (request.Method, request.Path));
            Assert.Equal("Name eq 'a''b'", request.Query["$filter"]);
            Assert.Equal("QQA=", request.Headers["X-UIPATH-FolderPath-Encoded"]);
            Assert.Equal("UiRobot robot-key", request.Headers["Authorization"]);
        }

        [Fact]
        public async Task No_bucket_of_that_name_gives_null()
        {
            using var server = new FakeServer(r => FakeServer.Json(200, "{\"value\":[]}"));

            Assert.Null(await Client(server).GetBucketIdByNameAsync("missing"));
        }

        [Fact]
        public async Task Task_is_created_and_its_data_read_back()
        {
            using var server = new FakeServer(r => r.Method == "POST"
                ? FakeServer.Json(200, "{\"id\":5,\"status\":\"Unassigned\",\"externalTag\":\"doc-1\"}")
                : FakeServer.Json(200, "{\"id\":5,\"status\":\"Completed\",\"action\":\"Submit\",\"data\":{\"Field\":\"x\"}}"));
            var client = Client(server);

            var created = await client.CreateTaskAsync(new TaskCreateRequest("Validate invoice",
                TaskCreateRequestType.DocumentValidationTask, "doc-1", TaskCreateRequestPriority.High));
            var done = await client.GetTaskDataByIdAsync(created.Id.Value);

            var post = server.Requests[0];
            Assert.Equal("/orchestrator_/tasks/GenericTasks/CreateTask", post.Path);
            Assert.StartsWith("application/json", post.ContentType);
            Assert.True(JToken.DeepEquals(JObject.Parse(
                "{\"type\":\"DocumentValidationTask\",\"externalTag\":\"doc-1\",\"title\":\"Validate invoice\",\"priority\":\"High\"}"),
                JObject.Parse(post.Text)));
            Assert.Equal(TaskDataDtoStatus.Unassigned, created.Status);
            Assert.Equal(("/orchestrator_/tasks/GenericTasks/GetTaskDataById", "5"), (server.Requests[1].Path, server.Requests[1].Query["taskId"]));
            Assert.Equal((TaskDataDtoStatus.Completed, "Submit", "x"), (done.Status, done.Action, (string)((JObject)done.Data)["Field"]));
        }

        [Fact]
        public async Task Bucket_file_is_deleted_by_its_path()
        {
            using var server = new FakeServer(r => FakeServer.Json(204, ""));

            await Client(server).DeleteFileByKeyAsync(7, "docs/dom.zip");

            var request = server.Requests[0];
            Assert.Equal(("DELETE", "/orchestrator_/odata/Buckets(7)/UiPath.Server.Configuration.OData.DeleteFile", "docs/dom.zip"),
                (request.Method, request.Path, request.Query["path"]));
        }

        [Fact]
        public async Task A_request_the_server_leaves_unanswered_times_out_with_its_address()
        {
            using var server = new FakeServer(r => null);

            var call = Client(server, timeoutMs: 300).GetTaskDataByIdAsync(9);

            Assert.Same(call, await Task.WhenAny(call, Task.Delay(10000)));
            var error = await Assert.ThrowsAsync<TimeoutException>(() => call);

            Assert.Equal($"HTTP requests on {server.Url}orchestrator_/tasks/GenericTasks/GetTaskDataById?taskId=9 errored out with timeout exception.",
                error.Message);
        }

        [Fact]
        public async Task Each_client_sends_its_own_settings_and_restores_the_callers()
        {
            using var server = new FakeServer(r => FakeServer.Json(200, "{\"value\":[]}"));
            var outer = new RequestSettings(new RobotKeyAuthentication("outer"), TimeSpan.FromSeconds(5), null);
            HttpRequestContextHandler.RequestSettings = outer;

            await Client(server, new RobotKeyAuthentication("inner")).GetBucketIdByNameAsync("b");

            Assert.Equal("UiRobot inner", server.Requests[0].Headers["Authorization"]);
            Assert.Same(outer, HttpRequestContextHandler.RequestSettings);
        }
    }
}
