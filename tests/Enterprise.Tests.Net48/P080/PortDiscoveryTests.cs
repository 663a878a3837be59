using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Topshelf;
using UiPath.BrowserInvocation.PortDiscoveryService.Impl;
using UiPath.BrowserInvocation.PortDiscoveryService.RequestHandlers;
using UiPath.BrowserInvocation.Shared.Impl.UserIdentity;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Utilities;
using Xunit;
using Service = UiPath.BrowserInvocation.PortDiscoveryService.WindowsService.PortDiscoveryService;

namespace Enterprise.Tests.P080
{
    public class PortDiscoveryTests
    {
        private static string NewUser() => @"HOST\user-" + Guid.NewGuid().ToString("N");

        private static MadeContext Signed(MadeContext context)
        {
            context.Headers["code"] = SecretCodeUtility.GetSecretCode();
            return context;
        }

        private static MadeContext GetPort(string query, string origin = "https://site.example")
        {
            var context = new MadeContext(query);
            context.Headers["Origin"] = origin;
            new GetPort(PortRegistry.Instance, new WindowsIntergratedProtocolIdentity()).Handle(context);
            return context;
        }

        [Fact]
        public void Registered_port_is_found_by_user_then_by_the_consent_code_the_user_approved_for_the_site()
        {
            var user = NewUser();
            var register = Signed(new MadeContext(user: user, body: "{\"Port\":5123}"));
            new RegisterPort(PortRegistry.Instance).Handle(register);
            Assert.Equal(200, register.StatusCode);
            Assert.Equal(5123, PortRegistry.Instance.GetPort(user.ToUpper()));

            var associate = Signed(new MadeContext("consentCode=402917&domain=https://site.example", user));
            new AssociateConsentToken(PortRegistry.Instance).Handle(associate);
            Assert.Equal("5123", associate.Body);

            var byCode = GetPort("consentCode=402917");
            Assert.Equal(200, byCode.StatusCode);
            Assert.Equal("{\"Port\":5123}", byCode.Body);
            Assert.Equal("https://site.example", byCode.ResponseHeaders["Access-Control-Allow-Origin"]);

            var otherSite = GetPort("consentCode=402917", "https://other.example");
            Assert.Equal(401, otherSite.StatusCode);
            Assert.Equal("{\"Port\":0}", otherSite.Body);
        }

        [Fact]
        public void Code_the_user_rejected_is_answered_forbidden()
        {
            var user = NewUser();
            new RegisterPort(PortRegistry.Instance).Handle(Signed(new MadeContext(user: user, body: "{\"Port\":5124}")));

            var reject = Signed(new MadeContext("consentCode=777001&domain=https://site.example", user));
            new RejectConsentToken(PortRegistry.Instance).Handle(reject);
            Assert.Equal(200, reject.StatusCode);

            Assert.Equal(403, GetPort("consentCode=777001").StatusCode);
        }

        [Theory]
        [InlineData("{\"Port\":5125}", true, false)]
        [InlineData("{\"Port\":5125}", false, true)]
        [InlineData("{\"Port\":0}", true, true)]
        [InlineData("", true, true)]
        public void Port_registration_needs_the_user_a_fresh_secret_code_and_a_port(string body, bool withUser, bool withCode)
        {
            var context = new MadeContext(user: withUser ? NewUser() : null, body: body);
            context.Headers["code"] = withCode ? SecretCodeUtility.GetSecretCode() : "not a code";

            new RegisterPort(PortRegistry.Instance).Handle(context);

            Assert.Equal(400, context.StatusCode);
        }

        [Theory]
        [InlineData("consentCode=12345&domain=https://site.example")]
        [InlineData("consentCode=12a456&domain=https://site.example")]
        [InlineData("consentCode=123456")]
        public void Association_needs_a_six_digit_code_and_a_domain(string query)
        {
            var context = Signed(new MadeContext(query, NewUser()));

            new AssociateConsentToken(PortRegistry.Instance).Handle(context);

            Assert.Equal(400, context.StatusCode);
            Assert.Equal(string.Empty, context.Body);
        }

        private class Listener : IHttpListener
        {
            public bool Fails;
            public int Starts, Stops;
            public void AddRequestHandler(IRequestHandler requestHandler) { }
            public void Listen() { }
            public void Start() { if (Fails) throw new HttpListenerException(5); Starts++; }
            public void Stop() { Stops++; if (Fails) throw new ObjectDisposedException("listener"); }
            public void Dispose() { }
        }

        [Fact]
        public void Service_reports_a_failed_start_and_always_stops()
        {
            var listener = new Listener();
            var service = new Service(listener);
            Assert.True(service.Start(null));
            Assert.True(service.Stop(null));
            Assert.Equal(1, listener.Starts);

            listener.Fails = true;
            Assert.False(service.Start(null));
            Assert.True(service.Stop(null));
        }

        /// <summary>
        /// The program runs in a terminal (script gives it one), as Ctrl+C reaches a console program
        /// only there. It listens on the port of its settings.
        /// </summary>
        [Fact]
        public void Program_serves_port_requests_until_ctrl_c() => MonoExit.Twice(() =>
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UiPath.RobotJS.ServiceHost.exe");
            var start = new ProcessStartInfo("script", $"-qfec \"exec mono '{exe}'\" /dev/null")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(start))
            using (var client = new WebClient())
            {
                process.BeginOutputReadLine();
                client.Headers["Origin"] = "https://site.example";
                string answer = null;
                for (var tries = 0; answer == null && tries < 60; tries++)
                {
                    try
                    {
                        client.DownloadString("http://127.0.0.1:7751/GetPort/?consentCode=100200");
                    }
                    catch (WebException ex) when (ex.Response is HttpWebResponse response)
                    {
                        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
                        answer = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    }
                    catch (WebException)
                    {
                        Thread.Sleep(500);
                    }
                }
                Assert.Equal("{\"Port\":0}", answer);

                process.StandardInput.Write("\u0003");
                process.StandardInput.Flush();
                MonoExit.Exited(process, 30000);
                Assert.Equal((int)TopshelfExitCode.Ok, process.ExitCode);
            }
        });
    }
}
