using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Oidc;
using UiPath.Oidc.ClientCredentials;
using Xunit;

namespace Enterprise.Tests.P241
{
    public class OidcTests
    {
        private sealed class RecordingHandler : HttpMessageHandler
        {
            public HttpRequestMessage Last { get; private set; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Last = request;
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK));
            }
        }

        [Fact]
        public async Task The_organisation_header_is_added_once_an_id_is_chosen()
        {
            var inner = new RecordingHandler();
            IOrganisationIdHeaderHandler handler = new OrganisationIdHeaderHandler(new OidcSettings { HttpMessageHandler = inner });
            using var client = new HttpClient(handler.GetHandler());

            await client.GetAsync("http://identity.example/connect/userinfo");
            Assert.False(inner.Last.Headers.Contains("X-UiPath-Internal-AccountId"));

            handler.SetOrganisationId("org-1");
            await client.GetAsync("http://identity.example/connect/userinfo");
            Assert.Equal("org-1", inner.Last.Headers.GetValues("X-UiPath-Internal-AccountId").Single());

            handler.SetOrganisationId("");
            await client.GetAsync("http://identity.example/connect/userinfo");
            Assert.False(inner.Last.Headers.Contains("X-UiPath-Internal-AccountId"));
        }

        [Fact]
        public void An_access_token_is_expired_once_its_threshold_is_reached()
        {
            Assert.True(new AccessToken("t", DateTime.UtcNow.AddMinutes(1)).IsNotExpired);
            Assert.False(new AccessToken("t", DateTime.UtcNow.AddSeconds(-1)).IsNotExpired);
        }
    }
}
