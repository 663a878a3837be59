using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;
using UiPath.TorvaVio.Utils.Tracing;
using Xunit;

namespace Enterprise.Tests.P168
{
    public class DocumentUnderstandingClientTests
    {
        private sealed class Server : HttpMessageHandler
        {
            private readonly Func<string, HttpResponseMessage> _answer;
            public Server(Func<string, HttpResponseMessage> answer) => _answer = answer;
            public HttpRequestMessage Last { get; private set; }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Last = request;
                return _answer(await request.Content.ReadAsStringAsync());
            }
        }

        // The service's signing key is not in the sources: the real authenticator can't be made, and
        // a caller that is handed one refuses every reply, whatever its signature.
        private sealed class NoKeyAuthenticator : IDUServerAuthenticator
        {
            public bool IsResponseValid(IDURequestWithNonce request, DUResponse response) => false;
        }

        private static DUServerCaller Caller(Server server) =>
            new DUServerCaller(new HttpClient(server), new NoKeyAuthenticator(), "https://du.example/api", "key-1", "product", new NoopRequestHandler("correlation", "prediction"));

        [Fact]
        public async Task The_licence_check_stays_closed_and_refused_or_unsigned_replies_become_api_errors()
        {
            Assert.ThrowsAny<ArgumentException>(() => new DUServerAuthenticator());

            var signed = new Server(_ => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"signature\":\"" + Convert.ToBase64String(new byte[256]) + "\"}") });
            var error = await Assert.ThrowsAsync<DUApiException>(() => Caller(signed).CheckLicense(1, CancellationToken.None));
            Assert.Contains("signature is invalid", error.Message);
            Assert.Equal("key-1", signed.Last.Headers.GetValues("X-UIPATH-License").Single());

            var refused = new Server(_ => new HttpResponseMessage(HttpStatusCode.Unauthorized) { Content = new StringContent("no") });
            error = await Assert.ThrowsAsync<DUApiException>(() => Caller(refused).CheckLicense(1, CancellationToken.None));
            Assert.Contains("license could not be validated", error.Message);

            await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => Caller(refused).CheckLicense(-1, CancellationToken.None));
        }

        [Fact]
        public void A_multi_line_trace_message_crosses_a_line_based_stream_and_comes_back()
        {
            var converter = new CustomSeparatorMessageConverter();
            var sent = converter.ConvertInput("first\r\nsecond\nthird");
            Assert.DoesNotContain("\n", sent);
            Assert.Equal("first" + Environment.NewLine + "second" + Environment.NewLine + "third", converter.ConvertOutput(sent));
        }
    }
}
