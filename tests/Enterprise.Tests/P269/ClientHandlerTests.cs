using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Notification.Common.Client.Authentication;
using Notification.Common.Client.HttpHandlers;
using Notification.Common.Client.Localization;
using Xunit;

namespace Enterprise.Tests.P269
{
    public class ClientHandlerTests
    {
        /// <summary>The downstream end of a handler chain: records each request and answers it.</summary>
        private sealed class Downstream : HttpMessageHandler
        {
            private readonly Func<HttpRequestMessage, HttpResponseMessage> _answer;
            public readonly List<string> Seen = new List<string>();
            public HttpRequestMessage Last;

            public Downstream(Func<HttpRequestMessage, HttpResponseMessage> answer)
            {
                _answer = answer;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Last = request;
                Seen.Add(request.RequestUri.AbsolutePath + " " + request.Headers.Authorization);
                return Task.FromResult(_answer(request));
            }
        }

        private sealed class CountingAuthentication : IAuthenticationService
        {
            public int Calls;

            public Task<string> GetAccessTokenAsync()
            {
                return Task.FromResult("token" + ++Calls);
            }
        }

        private sealed class Accessor : IHttpContextAccessor
        {
            public HttpContext HttpContext { get; set; }
        }

        private static HttpResponseMessage Json(string body)
        {
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
        }

        private static IHttpContextAccessor Incoming(params (string Name, string Value)[] headers)
        {
            var context = new DefaultHttpContext();
            foreach (var (name, value) in headers)
            {
                context.Request.Headers[name] = value;
            }

            return new Accessor { HttpContext = context };
        }

        [Fact]
        public async Task S2S_handler_reuses_its_token_and_retries_once_with_a_fresh_one_after_401()
        {
            var authentication = new CountingAuthentication();
            var downstream = new Downstream(r => new HttpResponseMessage(
                r.Headers.Authorization.Parameter == "token1" ? HttpStatusCode.Unauthorized : HttpStatusCode.OK));
            var client = new HttpClient(new S2SAccessTokenHandler(authentication, new AuthTokenProvider()) { InnerHandler = downstream });

            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("http://127.0.0.1/a")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("http://127.0.0.1/b")).StatusCode);

            Assert.Equal(new[] { "/a Bearer token1", "/a Bearer token2", "/b Bearer token2" }, downstream.Seen);
            Assert.Equal(2, authentication.Calls);
        }

        [Fact]
        public async Task S2S_handler_returns_a_second_401_as_it_is()
        {
            var downstream = new Downstream(r => new HttpResponseMessage(HttpStatusCode.Unauthorized));
            var client = new HttpClient(new S2SAccessTokenHandler(new CountingAuthentication(), new AuthTokenProvider()) { InnerHandler = downstream });

            Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("http://127.0.0.1/a")).StatusCode);
            Assert.Equal(2, downstream.Seen.Count);
        }

        [Fact]
        public async Task Access_token_handler_forwards_the_callers_authorization_header_only()
        {
            var downstream = new Downstream(r => new HttpResponseMessage(HttpStatusCode.OK));
            var accessor = Incoming(("authorization", "Bearer caller"), ("X-UIPATH-TenantName", "t1"));
            var client = new HttpClient(new RequestAccessTokenHandler(accessor) { InnerHandler = downstream });

            await client.GetAsync("http://127.0.0.1/a");

            Assert.Equal(new[] { "/a Bearer caller" }, downstream.Seen);
            Assert.False(downstream.Last.Headers.Contains("X-UIPATH-TenantName"));

            var outside = new HttpClient(new RequestAccessTokenHandler(new Accessor()) { InnerHandler = downstream });
            await outside.GetAsync("http://127.0.0.1/b");
            Assert.Equal("/b ", downstream.Seen.Last());
        }

        [Fact]
        public async Task Header_handler_forwards_the_prefixed_headers_in_any_case()
        {
            var downstream = new Downstream(r => new HttpResponseMessage(HttpStatusCode.OK));
            var accessor = Incoming(("x-uipath-localization", "de"), ("X-UiPath-TenantName", "t1"), ("Authorization", "Bearer caller"), ("X-Other", "no"));
            var client = new HttpClient(new RequestHeaderHandler(accessor) { InnerHandler = downstream });

            await client.GetAsync("http://127.0.0.1/a");
            var sent = downstream.Last.Headers;

            Assert.Equal("de", sent.GetValues("X-UiPath-Localization").Single());
            Assert.Equal("t1", sent.GetValues("X-UiPath-TenantName").Single());
            Assert.Null(sent.Authorization);
            Assert.False(sent.Contains("X-Other"));
        }

        [Fact]
        public async Task Locale_provider_keeps_each_users_choice_and_falls_back_to_english()
        {
            var cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));
            var provider = new CachedLocaleProvider(cache);

            await provider.SetLocaleAsync("42", "fr");
            await provider.SetLocaleAsync("43", "");

            Assert.Equal("fr", await provider.GetLocaleAsync("42"));
            Assert.Equal("fr", await cache.GetStringAsync("Locale_42"));
            Assert.Equal("en", await provider.GetLocaleAsync("43"));
            Assert.Equal("en", await provider.GetLocaleAsync("44"));
        }

        [Fact]
        public async Task Authentication_service_gets_a_client_credentials_token_from_the_issuers_token_endpoint()
        {
            string form = null;
            var issuer = new Downstream(r =>
            {
                switch (r.RequestUri.AbsolutePath)
                {
                    case "/identity/.well-known/openid-configuration":
                        return Json("{\"issuer\":\"http://localhost/identity\",\"jwks_uri\":\"http://localhost/identity/jwks\",\"token_endpoint\":\"http://localhost/identity/connect/token\"}");
                    case "/identity/jwks":
                        return Json("{\"keys\":[]}");
                    case "/identity/connect/token":
                        form = r.Content.ReadAsStringAsync().Result;
                        return Json("{\"access_token\":\"s2s-token\",\"token_type\":\"Bearer\",\"expires_in\":3600}");
                    default:
                        return new HttpResponseMessage(HttpStatusCode.NotFound);
                }
            });
            var service = new AuthenticationService(new HttpClient(issuer), "notifications", "secret", "http://localhost/identity", "Notifications.S2S");

            Assert.Equal("s2s-token", await service.GetAccessTokenAsync());
            Assert.Contains("grant_type=client_credentials", form);
            Assert.Contains("scope=Notifications.S2S", form);
        }

        [Fact]
        public async Task Authentication_service_throws_when_discovery_fails()
        {
            var issuer = new Downstream(r => new HttpResponseMessage(HttpStatusCode.NotFound));
            var service = new AuthenticationService(new HttpClient(issuer), "notifications", "secret", "http://localhost/identity");

            await Assert.ThrowsAnyAsync<Exception>(() => service.GetAccessTokenAsync());
        }
    }
}
