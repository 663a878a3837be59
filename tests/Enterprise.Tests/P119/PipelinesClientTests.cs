using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Castle.Core.Logging;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Orchestrator.AutomationOps.Common;
using UiPath.Orchestrator.AutomationOps.Pipelines;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.DataContracts;
using Xunit;

namespace Enterprise.Tests.P119
{
    public class PipelinesClientTests
    {
        private static (IPipelinesClient client, MemoryStream log) Client(string template)
        {
            var log = new MemoryStream();
            var services = new ServiceCollection();
            services.AddHttpClient("AUTOMATIONOPS_S2S_PIPELINES_CLIENT");
            services.Configure<AutomationOpsPipelinesConfiguration>(c => c.AutomationOpsPipelinesAddressTemplate = template);
            services.AddSingleton<ILogger>(new StreamLogger("pipelines", log));
            services.AddSingleton<IPipelinesClient, AutomationOpsPipelinesClient>();
            return (services.BuildServiceProvider().GetRequiredService<IPipelinesClient>(), log);
        }

        [Fact]
        public async Task Job_state_is_posted_as_json_to_the_accounts_pipeline_address()
        {
            using var listener = LoopbackPort.Http(out var prefix);
            var (client, _) = Client(prefix + "{ACCOUNT-PLACEHOLDER}/pipelines");
            var jobKey = Guid.NewGuid();

            var send = client.SendJobStatusAsync("acme", jobKey, JobState.Successful);
            var context = await listener.GetContextAsync();
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = await reader.ReadToEndAsync();
            var request = (context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Request.ContentType);
            context.Response.StatusCode = 200;
            context.Response.Close();
            await send;

            Assert.Equal(("POST", $"/acme/pipelines/api/PipelineExecutions/{jobKey}/state", "application/json; charset=utf-8"), request);
            Assert.Equal("{\"jobState\":5}", body);
        }

        [Fact]
        public async Task Any_answer_but_200_is_logged_and_thrown_with_its_status()
        {
            using var listener = LoopbackPort.Http(out var prefix);
            var (client, log) = Client(prefix + "{ACCOUNT-PLACEHOLDER}");

            var send = client.SendJobStatusAsync("acme", Guid.NewGuid(), JobState.Faulted);
            var context = await listener.GetContextAsync();
            context.Response.StatusCode = 202;
            context.Response.Close();

            var error = await Assert.ThrowsAsync<AutomationOpsClientException>(() => send);
            Assert.Equal(HttpStatusCode.Accepted, error.StatusCode);
            Assert.Contains("Error while trying to send pipelines status.", Encoding.UTF8.GetString(log.ToArray()));
        }

        [Fact]
        public async Task A_transport_failure_is_logged_and_rethrown_as_it_is()
        {
            LoopbackPort.Http(out var prefix).Close();
            var (client, log) = Client(prefix + "{ACCOUNT-PLACEHOLDER}");

            await Assert.ThrowsAsync<HttpRequestException>(() => client.SendJobStatusAsync("acme", Guid.NewGuid(), JobState.Running));
            Assert.Contains("Error while trying to send pipelines status.", Encoding.UTF8.GetString(log.ToArray()));
        }
    }
}
