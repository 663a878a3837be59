using System.Linq;
using System.Threading.Tasks;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.AutomationGateway.Helper.Clients;
using UiPath.AutomationGateway.Helper.Exceptions;
using UiPath.AutomationGateway.Helper.GatewayClient;
using Xunit;

namespace Enterprise.Tests.P181
{
    public class WorkflowClientTests
    {
        [Fact]
        public async Task Open_workflows_and_their_activities_are_listed_and_an_activity_is_found_by_name()
        {
            using var gateway = new FakeGateway()
                .Answer("/simple/plugin.workflow/inspect/workflows", "[{\"Id\":\"w1\",\"Path\":\"/p/Main.xaml\"}]")
                .Answer("/simple/plugin.workflow/inspect/workflow/w1", "[{\"Name\":\"Sequence\",\"Id\":\"1\"},{\"Name\":\"Click\",\"Id\":\"2\",\"ParentId\":\"1\"}]")
                .Answer("/plugin.workflow/inspect/workflow", "{\"Duration\":3,\"Result\":[]}");
            var workflow = new SimplePluginWorkflowClient(new HttpGatewayClient(gateway.Url));

            var designer = workflow.GetAllOpenWorkflows().Single();
            Assert.Equal("1", workflow.GetActivityByName("Click", designer).ParentId);
            Assert.Null(workflow.GetActivityByName("click", designer));
            Assert.Empty((await workflow.FullClient.GetAllActivitiesAsync(null)).Result);

            Assert.Equal(new[]
            {
                "GET /simple/plugin.workflow/inspect/workflows", "GET /simple/plugin.workflow/inspect/workflow/w1",
                "GET /simple/plugin.workflow/inspect/workflow/w1", "GET /plugin.workflow/inspect/workflow"
            }, gateway.Requests.ToArray());
        }

        [Fact]
        public void A_gateway_answering_no_list_throws()
        {
            using var gateway = new FakeGateway();
            var workflow = new SimplePluginWorkflowClient(new HttpGatewayClient(gateway.Url));

            Assert.Equal("GetAllOpenWorkflows failed", Assert.Throws<AutomationGatewayException>(() => workflow.GetAllOpenWorkflows()).Message);
            Assert.Equal("GetAllActivities failed",
                Assert.Throws<AutomationGatewayException>(() => workflow.GetAllActivities(new DesignerDescription { Id = "w1" })).Message);
        }
    }
}
