using System.Collections.Generic;
using UiPath.RobotJS.ServiceHost.Interfaces;
using UiPath.RobotJS.ServiceHost.RequestHandlers;
using UiPath.RobotJS.Shared;
using UiPath.RobotJS.Shared.Interfaces;
using Xunit;

namespace Enterprise.Tests.P080
{
    public class ServiceHostGetPortTests
    {
        private class Registry : IPortRegistry, IDomainConsentCheck
        {
            public readonly Dictionary<string, int> Ports = new Dictionary<string, int>();
            public string Accepted, Rejected;
            public int GetPort(string userName) => userName != null && Ports.TryGetValue(userName, out var port) ? port : 0;
            public int GetPortWithConsentCode(DomainConsent consent) => consent.ConsentCode == Accepted ? 6100 : 0;
            public bool IsAccepted(string domain, string consentCode) => consentCode == Accepted && domain == "https://site.example";
            public bool IsRejected(string domain, string consentCode) => consentCode == Rejected;
        }

        private class Settings : IRobotJsSettings { }

        private static MadeContext Get(Registry registry, string query, string token = null)
        {
            var context = new MadeContext(query);
            context.Headers["Origin"] = "https://site.example";
            context.Headers["uipathToken"] = token;
            new GetPort(registry, new Settings()).Handle(context).Wait();
            return context;
        }

        [Fact]
        public void Port_is_found_by_the_tokens_user_else_by_an_accepted_consent_code()
        {
            var registry = new Registry { Accepted = "123456" };
            registry.Ports["bob"] = 6001;
            var token = ConsentTokenHelpers.EncryptUserConsentToken(new UserConsentToken("bob", "https://site.example", 5));

            var byUser = Get(registry, "", token);
            Assert.Equal(200, byUser.StatusCode);
            Assert.Equal("{\"ServerFeatures\":[],\"Port\":6001}", byUser.Body);

            var byCode = Get(registry, "consentCode=123456", token);
            Assert.Contains("\"Port\":6100", byCode.Body);
            Assert.Equal("https://site.example", byCode.ResponseHeaders["Access-Control-Allow-Origin"]);
        }

        [Theory]
        [InlineData("consentCode=654321", 403)]
        [InlineData("consentCode=111111", 401)]
        [InlineData("", 401)]
        public void Without_a_port_the_answer_tells_a_rejected_code_from_an_unknown_one(string query, int status)
        {
            var context = Get(new Registry { Accepted = "123456", Rejected = "654321" }, query);

            Assert.Equal(status, context.StatusCode);
            Assert.Equal(string.Empty, context.Body);
        }
    }
}
