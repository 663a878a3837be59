using System;
using System.Security.Principal;
using System.Threading.Tasks;
using Enterprise.Tests.P080;
using UiPath.BrowserInvocation.RobotAPI.Listener;
using UiPath.BrowserInvocation.RobotAPI.Listener.Impl;
using UiPath.BrowserInvocation.RobotAPI.Listener.RequestHandlers;
using UiPath.BrowserInvocation.Shared.Impl.AuthenticationScheme;
using UiPath.BrowserInvocation.Shared.Utilities;
using UiPath.BrowserInvocation.Shared.Utilities.Interface;
using UiPath.RobotJS.UserHost.Interfaces;
using Xunit;
using UserHostGetPort = UiPath.RobotJS.UserHost.RequestHandlers.GetPort;

namespace Enterprise.Tests.P210
{
    public class RobotApiTests
    {
        private static readonly string Me = WindowsIdentity.GetCurrent().Name;

        private static TokenRegistry Registry()
        {
            TokenRegistry.Init(new CustomProtocol());
            return TokenRegistry.Instance;
        }

        private static string NewSite() => "https://" + Guid.NewGuid().ToString("N") + ".example";

        private static MadeContext Signed(string query, string user)
        {
            var context = new MadeContext(query, user);
            context.Headers["code"] = SecretCodeUtility.GetSecretCode();
            return context;
        }

        private static MadeContext GetPort(string site, string query = "", string token = null)
        {
            var context = new MadeContext(query);
            context.Headers["Origin"] = site;
            context.Headers["uipathToken"] = token;
            new GetPort(new RobotApiRequestAuthorizer(Registry(), new CustomProtocol())).Handle(context);
            return context;
        }

        [Fact]
        public void Code_approved_by_this_user_opens_the_api_once_and_the_token_handed_back_keeps_it_open_for_the_site()
        {
            var site = NewSite();
            var associate = Signed($"consentCode=123456&domain={site}", Me.ToUpper());
            new AssociateConsentToken(Registry()).Handle(associate);
            Assert.Equal(200, associate.StatusCode);

            var first = GetPort(site, "consentCode=123456");
            Assert.Equal(200, first.StatusCode);
            Assert.Equal("{\"Port\":0}", first.Body);
            var token = first.ResponseHeaders["uipathToken"];
            Assert.False(string.IsNullOrEmpty(token));

            Assert.Equal(401, GetPort(site, "consentCode=123456").StatusCode);
            Assert.Equal(200, GetPort(site, "", token).StatusCode);
            var otherSite = GetPort(NewSite(), "", token);
            Assert.Equal(401, otherSite.StatusCode);
            Assert.Equal(string.Empty, otherSite.Body);
        }

        [Fact]
        public void A_used_code_leaves_no_blank_code_that_an_empty_code_matches()
        {
            var site = NewSite();
            new AssociateConsentToken(Registry()).Handle(Signed($"consentCode=123456&domain={site}", Me));
            Assert.Equal(200, GetPort(site, "consentCode=123456").StatusCode);

            Assert.Equal(401, GetPort(site, "consentCode=").StatusCode);
        }

        [Fact]
        public void Code_rejected_by_this_user_is_answered_forbidden_once()
        {
            var site = NewSite();
            new RejectConsentToken(Registry()).Handle(Signed($"consentCode=654321&domain={site}", Me));

            var rejected = GetPort(site, "consentCode=654321");
            Assert.Equal(403, rejected.StatusCode);
            Assert.Equal(site, rejected.ResponseHeaders["Access-Control-Allow-Origin"]);
            Assert.Equal(401, GetPort(site, "consentCode=654321").StatusCode);
        }

        [Fact]
        public void Consent_handlers_trust_only_this_user_with_a_fresh_code_and_need_a_six_digit_code_and_a_domain()
        {
            var site = NewSite();
            var otherUser = Signed($"consentCode=123456&domain={site}", @"HOST\someone-else");
            new AssociateConsentToken(Registry()).Handle(otherUser);
            Assert.Equal(401, otherUser.StatusCode);

            var noCode = new MadeContext($"consentCode=123456&domain={site}", Me);
            new RejectConsentToken(Registry()).Handle(noCode);
            Assert.Equal(401, noCode.StatusCode);

            var shortCode = Signed($"consentCode=12345&domain={site}", Me);
            new AssociateConsentToken(Registry()).Handle(shortCode);
            Assert.Equal(400, shortCode.StatusCode);

            var noDomain = Signed("consentCode=abc", Me);
            new RejectConsentToken(Registry()).Handle(noDomain);
            Assert.Equal(400, noDomain.StatusCode);
        }

        private class Authorizer : IRequestAuthorizer
        {
            public bool Allows = true;
            public Task<bool> AuthorizeRequest(UiPath.RobotJS.Shared.Interfaces.IHttpListenerContext context) => Task.FromResult(Allows);
        }

        private class PortNumber : IPortNumberProvider
        {
            public int GetPortNumber() => 7123;
        }

        [Fact]
        public void User_host_answers_its_port_only_to_an_authorized_request()
        {
            var authorizer = new Authorizer();
            var allowed = new MadeContext();
            new UserHostGetPort(authorizer, new PortNumber()).Handle(allowed).Wait();
            Assert.Equal("{\"ServerFeatures\":[],\"Port\":7123}", allowed.Body);

            authorizer.Allows = false;
            var refused = new MadeContext();
            new UserHostGetPort(authorizer, new PortNumber()).Handle(refused).Wait();
            Assert.Equal(string.Empty, refused.Body);
        }

        private class ServiceProcess : IServiceProcessUtility
        {
            public bool Installed;
            public bool IsRobotJsInstalledAsService() => Installed;
        }

        [Fact]
        public void Listener_beside_the_discovery_service_takes_a_free_port_else_the_configured_one()
        {
            Assert.NotEqual(0, new RobotApiBootstrapper(new ServiceProcess { Installed = true }).GetPort());
            // The test run has no ListenerPort setting.
            Assert.Equal(0, new RobotApiBootstrapper(new ServiceProcess()).GetPort());
        }
    }
}
