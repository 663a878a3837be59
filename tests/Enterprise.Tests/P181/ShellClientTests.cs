using System.Linq;
using UiPath.AutomationGateway.Helper.Clients;
using UiPath.AutomationGateway.Helper.Exceptions;
using UiPath.AutomationGateway.Helper.GatewayClient;
using Xunit;

namespace Enterprise.Tests.P181
{
    public class ShellClientTests
    {
        private static string State(bool busy, string path) =>
            $"{{\"Duration\":1,\"Result\":{{\"IsBusy\":{(busy ? "true" : "false")},\"CurrentProject\":{{\"Path\":\"{path}\"}}}}}}";

        [Fact]
        public void State_project_open_close_and_runs_reach_their_shell_routes()
        {
            using var gateway = new FakeGateway()
                .Answer("/simple/shell/inspect/studio", "{\"Profile\":\"Business\",\"IsBusy\":false}")
                .Answer("/simple/shell/project/run", "{\"ErrorMessage\":\"no project\"}")
                .Answer("/simple/shell/project/runPip", "{}");
            var shell = new SimpleShellClient(new HttpGatewayClient(gateway.Url));

            Assert.Equal("Business", shell.GetState().Profile);
            shell.TryOpenProject("/projects/a/project.json");
            shell.TryCloseCurrentProject();
            Assert.Null(shell.RunInPipMode().ErrorMessage);
            Assert.Equal("no project", shell.RunInNormalMode().ErrorMessage);

            Assert.Equal(new[]
            {
                "GET /simple/shell/inspect/studio", "POST /simple/shell/project/open /projects/a/project.json",
                "GET /simple/shell/project/close", "GET /simple/shell/project/runPip", "GET /simple/shell/project/run"
            }, gateway.Requests.ToArray());
        }

        [Fact]
        public void Opening_a_project_closes_the_current_one_and_opens_the_path_once_studio_is_idle()
        {
            using var gateway = new FakeGateway()
                .Answer("/shell/inspect/studio", State(true, "/a"), State(false, "/a"), State(false, "/a"), State(false, "/b"));
            var shell = new SimpleShellClient(new HttpGatewayClient(gateway.Url));

            shell.WaitUntilProjectIsOpenOrThrow("/b");

            Assert.Equal(new[]
            {
                "GET /shell/inspect/studio", "GET /shell/inspect/studio", "GET /shell/project/close",
                "GET /shell/inspect/studio", "POST /shell/project/open /b", "GET /shell/inspect/studio"
            }, gateway.Requests.ToArray());

            // Already open and not to be reopened: nothing but the state is asked for.
            using var open = new FakeGateway().Answer("/shell/inspect/studio", State(false, "/b"));
            new SimpleShellClient(new HttpGatewayClient(open.Url)).WaitUntilProjectIsOpenOrThrow("/b", reopenProject: false);
            Assert.Equal(new[] { "GET /shell/inspect/studio" }, open.Requests.ToArray());
        }

        [Fact]
        public void A_project_that_does_not_open_or_a_studio_that_stays_busy_throws()
        {
            using var gateway = new FakeGateway().Answer("/shell/inspect/studio", State(false, "/a"));
            var shell = new SimpleShellClient(new HttpGatewayClient(gateway.Url));
            var notOpened = Assert.Throws<AutomationGatewayException>(() => shell.WaitUntilProjectIsOpenOrThrow("/b"));
            Assert.Equal("The specified project was not opened properly in Studio.", notOpened.Message);

            using var busy = new FakeGateway().Answer("/shell/inspect/studio", State(true, "/a"));
            var busyShell = new SimpleShellClient(new HttpGatewayClient(busy.Url));
            var notReady = Assert.Throws<AutomationGatewayException>(() => busyShell.WaitUntilStudioIsReadyOrThrow(2, 10));
            Assert.Equal("Studio failed to become ready in time.", notReady.Message);
            Assert.Equal(2, busy.Requests.Count);
        }
    }
}
