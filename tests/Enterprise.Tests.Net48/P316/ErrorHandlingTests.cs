using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.DocumentUnderstanding.Persistence;
using UiPath.DocumentUnderstanding.Persistence.Extensions;
using Xunit;

namespace Enterprise.Tests.P316
{
    public class ErrorHandlingTests
    {
        private static async Task<Task> FailedCall(int status, string body)
        {
            using var server = new FakeServer(r => FakeServer.Json(status, body));
            var call = OrchestratorClientTests.Client(server).GetReadUriByKeyAsync(7, "missing.zip");
            await Assert.ThrowsAsync<HttpOperationException>(() => call);
            return call;
        }

        [Theory]
        [InlineData("{\"message\":\"Not found\",\"errorCode\":1002}", "Not found (#1002)")]
        [InlineData("{\"message\":\"Not found\",\"details\":\"No file at that path\"}", "No file at that path")]
        [InlineData("<html>gateway</html>", "Operation returned an invalid status code 'NotFound'")]
        public async Task A_failed_call_is_rethrown_as_a_server_error_with_its_status(string body, string message)
        {
            var call = await FailedCall(404, body);

            var error = Assert.Throws<OrchestratorException>(() => call.ThrowIfNeeded(false));

            Assert.Equal((message, HttpStatusCode.NotFound), (error.Message, error.StatusCode));
        }

        [Fact]
        public async Task A_suppressed_failure_is_not_thrown()
        {
            var call = await FailedCall(404, "{\"message\":\"Not found\"}");

            call.ThrowIfNeeded(true);
        }

        [Fact]
        public async Task The_servers_inner_error_is_preferred_over_its_message()
        {
            var call = await FailedCall(400, "{\"message\":\"Bad request\",\"error\":{\"code\":\"E1\",\"innererror\":{\"message\":\"Path is too long\"}}}");
            var failure = (HttpOperationException)call.Exception.InnerException;

            var error = failure.ToOrchestratorException();
            var fromMessage = (await FailedCall(400, "{\"message\":\"Bad request\"}")).Exception.InnerException;

            Assert.Equal(("Path is too long", HttpStatusCode.BadRequest), (error.Message, error.StatusCode));
            Assert.Equal("Bad request", ((HttpOperationException)fromMessage).ToOrchestratorException().Message);
            var fromPage = (HttpOperationException)(await FailedCall(404, "<html>gateway</html>")).Exception.InnerException;
            Assert.Equal(HttpStatusCode.NotFound, fromPage.ToOrchestratorException().StatusCode);
            Assert.Equal("connection refused",
                new HttpRequestException("send failed", new Exception("connection refused")).ToOrchestratorException().Message);
        }

        [Fact]
        public async Task An_apm_task_carries_the_state_and_calls_back_once_done()
        {
            IAsyncResult calledBack = null;

            var apm = Task.FromResult<object>("result").ToApm(r => calledBack = r, "state", null);
            for (var i = 0; i < 1000 && calledBack == null; i++)
                await Task.Delay(10);

            Assert.Same(apm, calledBack);
            Assert.Equal(("state", "result"), (apm.AsyncState, ((Task<object>)apm).Result));
        }

        [Fact]
        public async Task An_apm_task_keeps_the_original_fault_and_honours_a_cancelled_source()
        {
            var failure = new InvalidOperationException("failed");
            var faulted = Task.FromException<object>(failure).ToApm(null, null, null);
            var cts = new CancellationTokenSource();
            cts.Cancel();
            var cancelled = Task.FromResult<object>("done").ToApm(null, null, cts);

            Assert.Same(failure, await Assert.ThrowsAsync<InvalidOperationException>(() => faulted));
            await Assert.ThrowsAsync<TaskCanceledException>(() => cancelled);
        }

        [Fact]
        public void Task_link_is_built_under_the_server_address_and_needs_both_parts()
        {
            Assert.Equal("https://cloud.example/org/tenant/orchestrator_/tasks/view/12",
                OrchestratorUtilities.GetTaskUrl("https://cloud.example/org/tenant/orchestrator_/", 12));

            var error = Assert.Throws<ArgumentValueNotSetException>(() => OrchestratorUtilities.GetTaskUrl(" ", 12));
            Assert.Equal("orchestratorBaseUrl property must be set.", error.Message);
            Assert.Throws<ArgumentValueNotSetException>(() => OrchestratorUtilities.GetTaskUrl("https://cloud.example/", null));
        }
    }
}
