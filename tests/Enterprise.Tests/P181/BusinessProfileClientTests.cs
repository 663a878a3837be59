using System.Linq;
using System.Threading.Tasks;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.AutomationGateway.Helper.Clients;
using UiPath.AutomationGateway.Helper.GatewayClient;
using UiPath.AutomationGateway.Helper.Utils;
using Xunit;

namespace Enterprise.Tests.P181
{
    public class BusinessProfileClientTests
    {
        private static readonly DesignerDescription Designer = new DesignerDescription { Id = "w1" };
        private static readonly ActivityInstanceDescription Activity = new ActivityInstanceDescription { Id = "a7" };

        [Fact]
        public void An_editor_is_picked_by_its_property_and_its_decorator_menu_is_read_and_activated_by_index()
        {
            using var gateway = new FakeGateway()
                .Answer("/simple/plugin.workflow/business/inspect/editors/w1/a7",
                    "[{\"TargetProperty\":\"Text\",\"Index\":0},{\"TargetProperty\":\"Target\",\"Index\":1}]")
                .Answer("/simple/plugin.workflow/business/inspect/decorator/w1/a7/1",
                    "{\"MenuItems\":[{\"Label\":\"Use variable\",\"Index\":4,\"Children\":[{\"Label\":\"Create\",\"Index\":5}]}]}");
            var business = new SimpleBusinessProfileClient(new HttpGatewayClient(gateway.Url));

            var editor = business.GetEditor(Designer, Activity, "Target");
            Assert.Null(business.GetEditor(Designer, Activity, "target"));
            var menu = business.GetEditorDecoratorMenu(Designer, Activity, editor);
            Assert.Contains("\"Label\":\"Create\"", menu.GetRawDescription());
            business.ActivateEditorDecoratorMenu(Designer, Activity, editor, menu.MenuItems[0]);

            Assert.Equal("GET /simple/plugin.workflow/business/activate/decorator/w1/a7/1/4", gateway.Requests.Last());
        }

        [Fact]
        public void Toolbox_activities_common_scenarios_and_data_manager_are_read_from_their_routes()
        {
            using var gateway = new FakeGateway()
                .Answer("/simple/plugin.workflow/business/inspect/categories", "[{\"Name\":\"UI\",\"FilterString\":\"ui\"}]")
                .Answer("/simple/plugin.workflow/business/inspect/activities/category/UI", "[{\"Name\":\"Click\",\"Category\":\"UI\"}]")
                .Answer("/simple/plugin.workflow/business/inspect/commonscenarios/w1/a7/2", "[{\"Label\":\"Excel\",\"Children\":[{\"Label\":\"Read\"}]}]")
                .Answer("/simple/plugin.workflow/business/inspect/datamanager/w1", "{\"Variables\":{\"Label\":\"Variables\",\"Items\":[{\"Index\":3,\"Label\":\"x\"}]}}");
            var business = new SimpleBusinessProfileClient(new HttpGatewayClient(gateway.Url));

            Assert.Equal("UI", business.GetToolboxCategories().Single().Name);
            Assert.Equal("Click", business.GetActivityListByCategory("UI").Single().Name);
            business.GetActivityListByCategory(null);
            business.GetActivityListByTextFilter("type into");
            Assert.Equal("Read", business.GetCommonScenarios(Designer, Activity, 2).Single().Children.Single().Label);
            Assert.Equal(3, business.GetDataManager(Designer).Variables.Items.Single().Index);

            Assert.Equal(new[]
            {
                "GET /simple/plugin.workflow/business/inspect/categories",
                "GET /simple/plugin.workflow/business/inspect/activities/category/UI",
                "GET /simple/plugin.workflow/business/inspect/activities/category",
                "GET /simple/plugin.workflow/business/inspect/activities/filter/type into",
                "GET /simple/plugin.workflow/business/inspect/commonscenarios/w1/a7/2",
                "GET /simple/plugin.workflow/business/inspect/datamanager/w1"
            }, gateway.Requests.ToArray());
        }

        [Fact]
        public async Task The_full_client_reads_the_same_routes_with_their_duration()
        {
            using var gateway = new FakeGateway()
                .Answer("/plugin.workflow/business/inspect/editors/a7", "{\"Duration\":5,\"Result\":[{\"TargetProperty\":\"Text\"}]}")
                .Answer("/plugin.workflow/business/inspect/decorator/w1/a7/0", "{\"Duration\":6,\"Result\":{\"MenuItems\":[]}}");
            var full = new FullBusinessProfileClient(new HttpGatewayClient(gateway.Url));

            Assert.Equal(5, (await full.GetAllEditorsAsync(null, "a7")).Duration);
            Assert.Empty((await full.GetEditorDecoratorMenuAsync("w1", "a7", 0)).Result.MenuItems);
            await full.ActivateEditorDecoratorMenu("w1", "a7", 0, 2);
            await full.GetCommonScenarios(Designer, Activity, 1);

            Assert.Equal(new[]
            {
                "GET /plugin.workflow/business/inspect/editors/a7", "GET /plugin.workflow/business/inspect/decorator/w1/a7/0",
                "GET /plugin.workflow/business/activate/decorator/w1/a7/0/2", "GET /plugin.workflow/business/inspect/commonscenarios/w1/a7/1"
            }, gateway.Requests.ToArray());
        }
    }
}
