extern alias P084;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using P084::UiPath.Semantic.Activities.Services.Contracts;

namespace Enterprise.Tests.P275
{
    /// <summary>The semantic server's client: answers each request with the body (or failure status) that the test gives, and records the requests.</summary>
    internal sealed class SemanticServer : IHttpClientBuilder, IHttpClient
    {
        private readonly Func<JObject, object> _answer;

        public SemanticServer(Func<JObject, object> answer) => _answer = answer;

        public List<JObject> Requests { get; } = new List<JObject>();

        public List<string> Endpoints { get; } = new List<string>();

        public string SemanticProxyServer => "http://127.0.0.1/";

        public bool RequiresAuthentication { get; set; }

        public IHttpClient Create(string name) => this;

        public IHttpClient CreateTransient(string name) => this;

        public Dictionary<string, string> GetDefaultRequestHeaders() => new Dictionary<string, string>();

        public void SetOperationId(string id)
        {
        }

        public void SetBuildVersion(string buildVersion)
        {
        }

        public void SetConsumer(string consumer)
        {
        }

        public string GetOperationId() => null;

        public string GetSessionId() => null;

        public Task<string> GetAuthorizationHeaderValueAsync() => Task.FromResult<string>(null);

        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var body = request.Content == null ? new JObject() : JObject.Parse(await request.Content.ReadAsStringAsync());
            Requests.Add(body);
            Endpoints.Add(request.Method + " " + request.RequestUri.OriginalString);
            var answer = _answer(body);
            return answer is HttpStatusCode status
                ? new HttpResponseMessage(status)
                : new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(answer), Encoding.UTF8, "application/json") };
        }

        public Task<Stream> GetStreamAsync(string requestUri) => throw new NotSupportedException();

        public void Dispose()
        {
        }
    }
}
