using System;
using System.Net;
using System.Threading;
using Moq;
using RestSharp;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Plugin;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.TestManagement.Services;
using UiPath.Studio.Plugin.TMH.Configuration;
using UiPath.Studio.Plugin.TMH.Services;
using UiPath.Studio.TMHApi;
using UiPath.Studio.TMHApi.Authentication;
using UiPath.Studio.TMHApi.Utils;
using Xunit;

namespace Enterprise.Tests.P386
{
    /// <summary>The SAP Solution Manager pipe endpoint, the test manager's sign-in, and the plug-in's registration.</summary>
    public class SolutionManagerTests
    {
        [Fact]
        public void The_pipe_endpoint_answers_alive_and_turns_a_failing_request_into_a_failed_message()
        {
            var solman = new Mock<ISolmanService>();
            solman.Setup(s => s.OpenTestCase(null, "/proj/project.json", It.IsAny<Guid>(), null, true)).Throws(new InvalidOperationException("no"));
            var endpoint = new StudioService(solman.Object);

            Assert.True(endpoint.IsAlive().Result);
            var answer = endpoint.OpenTestCase("/proj/project.json", Guid.NewGuid(), null, true, null).Result;
            Assert.False(answer.IsSuccessful);
            Assert.Equal("no", answer.Exception.Message);
        }

        [Fact]
        public void The_client_asks_the_user_to_sign_in_once_and_a_refused_sign_in_fails()
        {
            var restClient = new Mock<IRestClient>();
            restClient.SetupProperty(c => c.BaseUrl);
            restClient.Setup(c => c.ExecuteAsync(It.IsAny<IRestRequest>(), It.IsAny<CancellationToken>()))
                .ReturnsAsync(Mock.Of<IRestResponse>(r => r.IsSuccessful && r.StatusCode == HttpStatusCode.OK && r.Content == "{\"FirstName\":\"Ana\"}"));
            var handler = new TestManagerRequestHandler(restClient.Object);
            var signIn = new Mock<IAuthenticationService>();
            var cookie = new CookieAuthentication(new HttpCookie { Name = "auth", Value = "1" });
            signIn.Setup(s => s.Authenticate(new Uri("http://tm.local/"))).ReturnsAsync(true);
            signIn.SetupGet(s => s.AuthenticationMethod).Returns(cookie);
            var factory = new TestManagerApiClientFactory(handler, signIn.Object);

            var client = factory.CreateOrResolve("http://tm.local/").Result;
            Assert.Same(client, factory.CreateOrResolve("http://tm.local/").Result);
            Assert.Same(cookie, handler.AuthenticationMethod);
            Assert.Equal(new Uri("http://tm.local/"), handler.BaseUri);
            signIn.Verify(s => s.Authenticate(It.IsAny<Uri>()), Times.Once);

            signIn.Setup(s => s.Authenticate(new Uri("http://other.local/"))).ReturnsAsync(false);
            var refused = Assert.Throws<AggregateException>(() => factory.CreateOrResolve("http://other.local/").Result);
            Assert.IsType<UnauthorizedAccessException>(refused.InnerException);
        }

        [Fact]
        public void The_plug_in_registers_its_services_only_for_the_studio_pro_profile()
        {
            var locator = new Mock<IServiceLocator>();
            Assert.False(new ServiceRegistry().Register(locator.Object, Mock.Of<IProfile>(p => p.ProfileKey == "StudioX")));
            Assert.Empty(locator.Invocations);

            Assert.True(new ServiceRegistry().Register(locator.Object, Mock.Of<IProfile>(p => p.ProfileKey == "StudioPro")));
            locator.Verify(l => l.RegisterType<ITestManagerService, TestManagerService>(RegistrationType.Singleton));
            locator.Verify(l => l.RegisterType<ISolmanIPCService, SolmanIPCService>(RegistrationType.Transient));
        }
    }
}
