extern alias P084;

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using P084::UiPath.DU.Integration.Orchestrator;
using P084::UiPath.IntelligentOCR.Activities.Utils;
using Xunit;

namespace Enterprise.Tests.P307
{
    /// <summary>
    /// Whether an extractor's endpoint is one of the tenant's ML skills (then the platform token authenticates it),
    /// asked of the AI Fabric service that the access provider names (a local HTTP listener here).
    /// </summary>
    public class MlSkillUrlCheckerTests
    {
        [Fact]
        public async Task IsEndpointAnMlSkill_IsTrueForAListedSkillsAccessUriWithTheAiFabricToken()
        {
            using (var server = new AiFabricServer(200, "{\"dataList\":[{\"accessUri\":\"https://skills.example/tenant/skill-a\"}],\"totalCount\":1}"))
            {
                Assert.True(await MlSkillUrlChecker.IsEndpointAnMlSkill("https://skills.example/tenant/skill-a/predict", server.AccessProvider, CancellationToken.None));
                Assert.Equal("/v1/mlskills?pageNum=1&pageSize=100", server.Requests[0]);
                Assert.Equal("Bearer token-AiFabric", server.Authorizations[0]);
                Assert.False(await MlSkillUrlChecker.IsEndpointAnMlSkill("https://other.example/extract", server.AccessProvider, CancellationToken.None));
            }
        }

        [Fact]
        public async Task IsEndpointAnMlSkill_IsFalseWhenTheServiceFailsOrIsUnknown()
        {
            using (var server = new AiFabricServer(500, "{}"))
            {
                Assert.False(await MlSkillUrlChecker.IsEndpointAnMlSkill("https://skills.example/tenant/skill-a", server.AccessProvider, CancellationToken.None));
            }

            Assert.False(await MlSkillUrlChecker.IsEndpointAnMlSkill("https://skills.example/a", new AccessProvider(null), CancellationToken.None));
        }

        [Theory]
        [InlineData("https://skills.example/x", "HTTPS://SKILLS.EXAMPLE/other", true)]
        [InlineData("https://a.example/tenant/skill", "https://b.example/proxy/tenant/skill/predict", true)]
        [InlineData("https://a.example/", "https://b.example/tenant/skill", false)]
        [InlineData("http://skills.example/x", "https://skills.example/y", false)]
        public void IsSameEndpoint_MatchesByServerOrByTheSkillsPathInsideTheEndpoints(string skill, string endpoint, bool expected)
        {
            Assert.Equal(expected, MlSkillUrlChecker.IsSameEndpoint(skill, endpoint));
        }

        private sealed class AccessProvider : IAccessProvider
        {
            private readonly string _serviceUrl;

            public AccessProvider(string serviceUrl) => _serviceUrl = serviceUrl;

            public Task<string> GetServiceUrlAsync(string scope) => Task.FromResult(_serviceUrl);

            public Task<string> GetAccessTokenAsync(string scope, bool requestRefreshToken = false) => Task.FromResult("token-" + scope);
        }

        /// <summary>Answers every request with one status and body, and records the paths and tokens asked with.</summary>
        private sealed class AiFabricServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();

            public AiFabricServer(int status, string body)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                var prefix = "http://127.0.0.1:" + port + "/";
                _listener.Prefixes.Add(prefix);
                _listener.Start();
                AccessProvider = new AccessProvider(prefix + "aif");
                Task.Run(async () =>
                {
                    while (_listener.IsListening)
                    {
                        HttpListenerContext context;
                        try
                        {
                            context = await _listener.GetContextAsync();
                        }
                        catch (Exception)
                        {
                            return;
                        }

                        Requests.Add(context.Request.Url.PathAndQuery.Replace("/aif", ""));
                        Authorizations.Add(context.Request.Headers["Authorization"]);
                        var bytes = Encoding.UTF8.GetBytes(body);
                        context.Response.StatusCode = status;
                        context.Response.ContentType = "application/json";
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });
            }

            public IAccessProvider AccessProvider { get; }

            public List<string> Requests { get; } = new List<string>();

            public List<string> Authorizations { get; } = new List<string>();

            public void Dispose() => _listener.Close();
        }
    }
}
