using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using UiPath.BrowserInvocation.Shared;
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Impl.AuthenticationScheme;
using UiPath.BrowserInvocation.Shared.Impl.UserIdentity;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Model;
using UiPath.BrowserInvocation.Shared.RequestHandlers;
using UiPath.BrowserInvocation.Shared.Utilities;
using Xunit;

namespace Enterprise.Tests.P025
{
    public class BrowserInvocationSharedTests
    {
        private class FakeRequest : IHttpListenerRequest
        {
            public NameValueCollection Headers { get; } = new NameValueCollection();
            public NameValueCollection QueryString { get; } = new NameValueCollection();
            public Uri Url { get; set; }
            public Stream InputStream => Stream.Null;
            public Encoding ContentEncoding => Encoding.UTF8;
            public CookieCollection Cookies { get; } = new CookieCollection();
            public string UserAgent { get; set; }
            public string HttpMethod { get; set; } = "GET";
        }

        private class FakeResponse : IHttpListenerResponse
        {
            public readonly NameValueCollection Headers = new NameValueCollection();
            public readonly ManualResetEventSlim Closed = new ManualResetEventSlim();
            public void AddHeader(string name, string value) => Headers.Add(name, value);
            public void SetCookie(Cookie cookie) => Cookies.Add(cookie);
            public void AppendHeader(string name, string value) => Headers.Add(name, value);
            public void Close() => Closed.Set();
            public long ContentLength64 { get; set; }
            public Stream OutputStream { get; } = new MemoryStream();
            public int StatusCode { get; set; } = 200;
            public CookieCollection Cookies { get; set; } = new CookieCollection();
            public string ContentType { get; set; }
        }

        private class FakeContext : IHttpListenerContext
        {
            public IHttpListenerRequest Request { get; set; } = new FakeRequest();
            public IHttpListenerResponse Response { get; set; } = new FakeResponse();
            public IPrincipal User { get; set; }
            public FakeRequest Req => (FakeRequest)Request;
            public FakeResponse Res => (FakeResponse)Response;
            public byte[] Body => ((MemoryStream)Res.OutputStream).ToArray();
        }

        private class JsonHandler : RequestHandlerBase
        {
            public override void Handle(IHttpListenerContext context) => AddResponse(JsonConvert.SerializeObject(new PortResponse(8081)), context);
            public override string Name() => "port";
        }

        private class ThrowingHandler : RequestHandlerBase
        {
            public override void Handle(IHttpListenerContext context) => throw new InvalidOperationException("fails");
            public override string Name() => "fails";
        }

        private class Listener : HttpListenerBase
        {
            public Listener(string uri) : base(uri, new RequestDispatcher()) { }
            public IAuthenticationScheme Scheme(string name) => GetAuthScheme(name);
        }

        [Fact]
        public async System.Threading.Tasks.Task Listener_serves_the_browser_prompt_for_the_callers_browser_and_the_consent_image()
        {
            string uri = null;
            var listener = LoopbackPort.Bind(port =>
            {
                var started = new Listener(uri = "http://127.0.0.1:" + port);
                started.Start();
                return started;
            }, e => e is HttpListenerException);
            try
            {
                using var client = new HttpClient();
                var request = new HttpRequestMessage(HttpMethod.Get, uri + "/BrowserPrompt.png");
                request.Headers.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (X11; Linux x86_64; rv:128.0) Gecko/20100101 Firefox/128.0");
                var response = await client.SendAsync(request);
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("image/png", response.Content.Headers.ContentType.MediaType);
                Assert.Equal(Resources.BrowserPrompt_Firefox, await response.Content.ReadAsByteArrayAsync());

                var consent = await client.GetByteArrayAsync(uri + "/ConsentWindow.png");
                Assert.Equal(Resources.ConsentWindowImage, consent);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Theory]
        [InlineData("Mozilla/5.0 (Windows NT 10.0; Trident/7.0; rv:11.0) like Gecko", "BrowserPrompt_IE")]
        [InlineData("Mozilla/5.0 (Windows NT 10.0) AppleWebKit/537.36 Chrome/70.0 Safari/537.36 Edge/18.17763", "BrowserPrompt_Edge")]
        [InlineData("Mozilla/5.0 (Windows NT 10.0; rv:128.0) Gecko/20100101 Firefox/128.0", "BrowserPrompt_Firefox")]
        [InlineData("Mozilla/5.0 (Windows NT 10.0) AppleWebKit/537.36 Chrome/120.0 Safari/537.36", "BrowserPrompt_Chrome")]
        [InlineData(null, "BrowserPrompt_Chrome")]
        public void Browser_prompt_image_follows_the_user_agent(string userAgent, string resource)
        {
            var context = new FakeContext();
            context.Req.UserAgent = userAgent;

            new BrowserPromptImageHandler().Handle(context);

            var expected = (byte[])Resources.ResourceManager.GetObject(resource);
            Assert.Equal(expected, context.Body);
            Assert.Equal(expected.Length, context.Res.ContentLength64);
        }

        [Fact]
        public void Dispatcher_answers_a_preflight_with_cors_headers_without_running_the_handler()
        {
            var dispatcher = new RequestDispatcher();
            dispatcher.AddRequestHandler(new ThrowingHandler());
            var context = new FakeContext();
            context.Req.HttpMethod = "OPTIONS";
            context.Req.Url = new Uri("http://127.0.0.1:1/fails/");
            context.Req.Headers["Origin"] = "https://site.example";

            dispatcher.DispatchRequest(context);

            Assert.True(context.Res.Closed.Wait(5000));
            Assert.Equal(200, context.Res.StatusCode);
            Assert.Equal("https://site.example", context.Res.Headers["Access-Control-Allow-Origin"]);
            Assert.Equal("true", context.Res.Headers["Access-Control-Allow-Credentials"]);
            Assert.Equal("uipathToken", context.Res.Headers["Access-Control-Allow-Headers"]);
        }

        [Fact]
        public void Dispatcher_routes_by_path_and_answers_500_when_the_handler_fails()
        {
            var dispatcher = new RequestDispatcher();
            dispatcher.AddRequestHandler(new JsonHandler());
            dispatcher.AddRequestHandler(new ThrowingHandler());
            Assert.Throws<ArgumentException>(() => dispatcher.AddRequestHandler(null));

            var ok = new FakeContext();
            ok.Req.Url = new Uri("http://127.0.0.1:1/port/");
            dispatcher.DispatchRequest(ok);
            var failing = new FakeContext();
            failing.Req.Url = new Uri("http://127.0.0.1:1/fails");
            dispatcher.DispatchRequest(failing);

            Assert.True(ok.Res.Closed.Wait(5000));
            Assert.Equal(200, ok.Res.StatusCode);
            Assert.Equal("{\"Port\":8081}", Encoding.UTF8.GetString(ok.Body));
            Assert.True(failing.Res.Closed.Wait(5000));
            Assert.Equal(500, failing.Res.StatusCode);
        }

        [Fact]
        public void Json_response_carries_cors_and_no_cache_headers()
        {
            var context = new FakeContext();
            context.Req.Headers["Referer"] = "https://site.example:8443/page?x=1";

            new JsonHandler().Handle(context);

            Assert.Equal("application/json", context.Res.ContentType);
            Assert.Equal("https://site.example:8443", context.Res.Headers["Access-Control-Allow-Origin"]);
            Assert.Equal("no-cache, no-store, must-revalidate", context.Res.Headers["Cache-Control"]);
            Assert.Equal("0", context.Res.Headers["Expires"]);
            Assert.Equal(context.Body.Length, context.Res.ContentLength64);
        }

        [Fact]
        public void Origin_comes_from_the_origin_header_else_from_a_valid_referer()
        {
            Assert.Equal("https://a.example", new NameValueCollection { ["Origin"] = "https://a.example", ["Referer"] = "https://b.example/x" }.GetOrigin());
            Assert.Equal("http://b.example", new NameValueCollection { ["Referer"] = "http://b.example/x/y" }.GetOrigin());
            Assert.Null(new NameValueCollection { ["Referer"] = "not a uri" }.GetOrigin());
        }

        [Fact]
        public void Auth_scheme_is_custom_by_name_else_windows_integrated()
        {
            var listener = new Listener("http://127.0.0.1:" + LoopbackPort.Free());
            Assert.IsType<CustomProtocol>(listener.Scheme("custom"));
            Assert.Equal(AuthenticationSchemes.Anonymous, listener.Scheme("Custom").Scheme);
            Assert.IsType<WindowsIntegratedProtocol>(listener.Scheme(null));

            var windows = listener.Scheme("NTLM");
            Assert.Equal(AuthenticationSchemes.IntegratedWindowsAuthentication, windows.Scheme);
            var cookie = windows.PackToken("user", "token-1");
            Assert.Equal("UiPathToken", cookie.Name);
            Assert.Equal("token-1", windows.UnpackToken(cookie));
            Assert.Contains("SameSite=None", cookie.Path);
            var context = new FakeContext { User = new GenericPrincipal(new GenericIdentity(@"DOMAIN\user"), null) };
            Assert.Equal(@"DOMAIN\user", windows.GetIdentity().Username(context));
        }

        [Fact]
        public void Custom_scheme_takes_the_token_after_the_user_part_and_no_user_from_the_query_without_a_header()
        {
            var custom = new CustomProtocol();
            Assert.Equal("token-1", custom.Unpack("encrypted-user:token-1"));
            Assert.Equal("token-1", custom.UnpackToken(new Cookie("UiPathToken", "encrypted-user:token-1")));
            Assert.Equal(string.Empty, custom.Unpack("no-separator"));

            var context = new FakeContext();
            context.Req.QueryString["username"] = "user";
            Assert.Equal(string.Empty, new CustomProtocolIdentity().Username(context));
        }

        [Fact]
        public void Random_numbers_hold_the_existing_number_among_others_in_range()
        {
            var numbers = ListUtility.GetRandomNumbers(42);

            Assert.Equal(3, numbers.Count);
            Assert.Equal(1, numbers.Count(n => n == 42));
            Assert.All(numbers, n => Assert.InRange(n, 10, 98));
            Assert.True(numbers.IsNotEmpty());
            Assert.True(((List<int>)null).IsEmpty());
        }

        [Fact]
        public void Consent_token_expires_after_the_default_days_and_keeps_its_code_out_of_json()
        {
            var token = new ConsentToken("site.example", "123456");
            var user = new UserConsentToken("user");
            user.AddToken(token);
            user.AddToken(null);

            Assert.InRange((token.Expiry - token.IssuedDate).TotalDays, 89.9, 90.1);
            Assert.Single(user.Tokens);
            var json = JsonConvert.SerializeObject(user);
            Assert.Contains("site.example", json);
            Assert.DoesNotContain("123456", json);
        }

        [Fact]
        public void Windows_only_lookups_answer_no_service_and_no_value_here()
        {
            Assert.False(new ServiceProcessUtility().IsRobotJsInstalledAsService());
            Assert.Null(new RegistryService().Get<string>(@"UiPath-Web\shell\open\command", ""));
        }
    }
}
