using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.AutomationOps.Governance;
using Xunit;

namespace Enterprise.Tests.P233
{
    public class GovernanceClientTests
    {
        private sealed class Answer : HttpMessageHandler, IHttpClientFactory
        {
            private readonly HttpStatusCode _status;
            private readonly string _contentType;
            private readonly string _body;

            public Answer(HttpStatusCode status, string contentType, string body) => (_status, _contentType, _body) = (status, contentType, body);

            public string ClientName { get; private set; }
            public HttpRequestMessage Request { get; private set; }

            public HttpClient CreateClient(string name)
            {
                ClientName = name;
                return new HttpClient(this, disposeHandler: false);
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Request = request;
                return Task.FromResult(new HttpResponseMessage(_status) { Content = new StringContent(_body, Encoding.UTF8, _contentType) });
            }
        }

        private static AutomationOpsGovernanceClient Client(Answer answer, MemoryStream log) => new(
            answer,
            Options.Create(new AutomationOpsGovernanceConfiguration { AutomationOpsGovernanceAddressTemplate = "https://gov.test/{ACCOUNT-PLACEHOLDER}/governance" }),
            new StreamLogger("governance", log));

        [Fact]
        public async Task The_accounts_product_status_is_read_from_the_governance_service()
        {
            var answer = new Answer(HttpStatusCode.OK, "application/json", "{\"isGovernanceEnabled\":true}");

            var enabled = await Client(answer, new MemoryStream()).IsEnabledAsync("acme", "studio");

            Assert.True(enabled);
            Assert.Equal("AUTOMATIONOPS_GOV_CLIENT", answer.ClientName);
            Assert.Equal((HttpMethod.Get, "https://gov.test/acme/governance/api/product/studio/status"), (answer.Request.Method, answer.Request.RequestUri.ToString()));
        }

        [Theory]
        [InlineData(HttpStatusCode.NoContent, "application/json", "{\"isGovernanceEnabled\":true}")]
        [InlineData(HttpStatusCode.OK, "text/html", "<html>sign in</html>")]
        public async Task Another_status_or_content_that_is_not_json_is_logged_and_reads_as_off(HttpStatusCode status, string contentType, string body)
        {
            var log = new MemoryStream();

            var enabled = await Client(new Answer(status, contentType, body), log).IsEnabledAsync("acme", "studio");

            Assert.False(enabled);
            Assert.Contains("Failed to get governance for account=acme and product=studio", Encoding.UTF8.GetString(log.ToArray()));
        }
    }
}
