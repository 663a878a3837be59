using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;
using UiPath.TorvaVio.Utils.Tracing;
using Xunit;

namespace Enterprise.Tests.P168
{
    public class DocumentUnderstandingClientTests
    {
        // The private half of the key whose public half ships in the part's resources.
        private static readonly string s_signingKey = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "P168", "signing-key.xml"));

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

        private static string Sign(string nonce)
        {
            using (var rsa = RSA.Create())
            {
                rsa.FromXmlString(s_signingKey);
                return Convert.ToBase64String(rsa.SignData(Encoding.ASCII.GetBytes(nonce), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }
        }

        private static DUServerCaller Caller(Server server) =>
            new DUServerCaller(new HttpClient(server), new DUServerAuthenticator(), "https://du.example/api", "key-1", "product", new NoopRequestHandler("correlation", "prediction"));

        [Fact]
        public async Task A_licence_check_accepts_a_reply_signed_over_the_requests_nonce()
        {
            var server = new Server(body =>
            {
                var nonce = (string)JObject.Parse(body)["nonce"];
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(new JObject { ["signature"] = Sign(nonce) }.ToString()) };
            });

            await Caller(server).CheckLicense(2, CancellationToken.None);

            Assert.Equal("key-1", server.Last.Headers.GetValues("X-UIPATH-License").Single());
        }

        [Fact]
        public async Task A_reply_signed_with_another_key_or_refused_becomes_an_api_error()
        {
            var forged = new Server(_ => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"signature\":\"" + Convert.ToBase64String(new byte[256]) + "\"}") });
            var error = await Assert.ThrowsAsync<DUApiException>(() => Caller(forged).CheckLicense(1, CancellationToken.None));
            Assert.Contains("signature is invalid", error.Message);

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
