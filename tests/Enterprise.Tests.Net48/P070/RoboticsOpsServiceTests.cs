using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P316;
using UiPath.RestAPI;
using UiPath.Service.Api;
using UiPath.Studio.Orchestrator.RoboticsOps.Services;
using Xunit;

namespace Enterprise.Tests.P070
{
    public class RoboticsOpsServiceTests
    {
        private static RoboticsOpsService Create(FakeServer server, UserOperations user) =>
            new RoboticsOpsService(
                new ConnectionSettingsService { Settings = Settings.For(server.Url + "org/tenant/") },
                new StudioOperations { Info = new RobotInfo { RobotType = RobotType.StudioPro } },
                new Profile { ProfileKey = "Development" },
                new RestApi(),
                user);

        [Fact]
        public async Task The_policy_is_fetched_once_for_the_licensed_robot_and_kept_until_cleared()
        {
            using (var server = new FakeServer(r => FakeServer.Json(200, "{\"policy-name\":\"p1\"}")))
            {
                var service = Create(server, new UserOperations());

                var policy = await Task.Run(() => service.PolicyContent);
                Assert.Equal("{\"policy-name\":\"p1\"}", policy);
                Assert.Equal(policy, service.PolicyContent);
                Assert.True(service.ValidResponse);

                var request = server.Requests.Single();
                Assert.Equal("/org/roboticsops_/api/Policy/license/StudioPro/product/Development/tenant/tenant-id", request.Path);
                Assert.Equal("org", request.Headers["X-UiPath-Internal-AccountName"]);
                Assert.Equal("org-id", request.Headers["X-UiPath-Internal-AccountId"]);
                Assert.Equal("Bearer token-1", request.Headers["Authorization"]);

                service.ClearPolicyContent();
                await Task.Run(() => service.PolicyContent);
                Assert.Equal(2, server.Requests.Count);
            }
        }

        [Theory]
        [InlineData(404, "", true, false)]
        [InlineData(204, "", true, true)]
        [InlineData(200, "[1]", true, false)]
        [InlineData(503, "", false, false)]
        public async Task A_response_without_a_policy_marks_it_for_cleanup_unless_the_server_failed(int status, string body, bool cleanup, bool valid)
        {
            using (var server = new FakeServer(r => FakeServer.Json(status, body)))
            {
                var service = Create(server, new UserOperations());

                Assert.Null(await Task.Run(() => service.PolicyContent));
                Assert.Equal(cleanup, service.IsMarkedForCleanup);
                Assert.Equal(valid, service.ValidResponse);
            }
        }

        [Fact]
        public void Without_a_signed_in_user_there_is_no_policy_and_no_request()
        {
            using (var server = new FakeServer(r => FakeServer.Json(200, "{}")))
            {
                var service = Create(server, new UserOperations { LoggedIn = false });

                Assert.Null(service.PolicyContent);
                Assert.False(service.CanApplyRoboticsOpsGovernance);
                Assert.Empty(server.Requests);
            }
        }
    }
}
