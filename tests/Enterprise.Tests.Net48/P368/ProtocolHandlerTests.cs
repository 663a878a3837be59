using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.BrowserInvocation.ProtocolHandler;
using UiPath.BrowserInvocation.Shared.Utilities;
using UiPath.BrowserInvocation.Shared.Utilities.Interface;
using Xunit;

namespace Enterprise.Tests.P368
{
    public class ProtocolHandlerTests
    {
        [Theory]
        [InlineData("uipath-web://consentCode=402917&Origin=https%3A%2F%2Fsite.example", 402917, "https://site.example")]
        [InlineData("https://site.example/?consentCode=402917", 0, "")]
        [InlineData("uipath-web://consentCode=abc&Origin=https://site.example", 0, "")]
        public void Protocol_link_gives_the_consent_code_and_the_site(string link, int code, string domain)
        {
            Assert.Equal((code, domain), UiPathProtocolBootstrapper.GetTokenAndDomain(new[] { "handler.exe", link }));
            Assert.Equal((0, ""), UiPathProtocolBootstrapper.GetTokenAndDomain(new[] { "handler.exe" }));
        }

        private class NotAService : IServiceProcessUtility
        {
            public bool IsRobotJsInstalledAsService() => false;
        }

        /// <summary>Runs in a domain that reads the program's own settings.</summary>
        private static void SendDecision()
        {
            var domain = AppDomain.CurrentDomain;
            var register = new RegisterConsentCode(new HttpClient(), new NotAService());
            domain.SetData("result", (bool)domain.GetData("allow")
                ? register.Associate(402917, "https://site.example")
                : register.RejectCode(402917, "https://site.example"));
        }

        private static (bool sent, string path, bool signed) Decide(bool allow, int status)
        {
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UiPath.BrowserInvocation.ProtocolHandler.exe.config"),
            };
            var domain = AppDomain.CreateDomain("protocol-handler", null, setup);
            var listener = new HttpListener();
            // The robot API listener's port in the program's settings.
            listener.Prefixes.Add("http://127.0.0.1:7750/");
            listener.Start();
            try
            {
                var received = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    var answer = (context.Request.Url.PathAndQuery, SecretCodeUtility.IsValidSecretCode(context.Request.Headers["code"]));
                    context.Response.StatusCode = status;
                    context.Response.Close();
                    return answer;
                });
                domain.SetData("allow", allow);
                domain.DoCallBack(SendDecision);
                Assert.True(received.Wait(10000));
                return ((bool)domain.GetData("result"), received.Result.Item1, received.Result.Item2);
            }
            finally
            {
                listener.Close();
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void Allowed_code_is_sent_signed_to_the_users_listener()
        {
            var (sent, path, signed) = Decide(true, 200);

            Assert.True(sent);
            Assert.Equal("/AssociateConsentToken?consentCode=402917&domain=https%3A%2F%2Fsite.example&", path);
            Assert.True(signed);
        }

        [Fact]
        public void Denied_code_is_sent_to_the_listener_and_a_refusal_reads_as_not_sent()
        {
            var (sent, path, signed) = Decide(false, 401);

            Assert.False(sent);
            Assert.StartsWith("/RejectConsentToken?consentCode=402917&domain=", path);
            Assert.True(signed);
        }
    }
}
