using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Moq;
using UiPath.Automation.Plugin.Workflow.Satellite;
using UiPath.Automation.Plugin.Workflow.Satellite.Contracts;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.Automation.Plugin.Workflow.Satellite.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Ipc.Shared.Interfaces;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using Xunit;
using Constants = UiPath.Automation.Plugin.Workflow.Satellite.Constants;

namespace Enterprise.Tests.P064
{
    /// <summary>
    /// The workflow plug-in's automation routes: the satellite registers its inspectors with the plug-in's project
    /// process and answers each route through them.
    /// </summary>
    public class WorkflowPluginSatelliteTests
    {
        private sealed class Routes : IRouteRegistration
        {
            public readonly Dictionary<string, Delegate> Get = new Dictionary<string, Delegate>();
            public void AddGetRoute(string endpoint, Func<object, bool, InspectionResult> handler, bool alsoAddSimpleMode = true) => Get[endpoint] = handler;
            public void AddGetRoute<T>(string endpoint, Func<object, bool, InspectionResult<T>> handler, bool alsoAddSimpleMode = true) => Get[endpoint] = handler;
            public void AddPostRoute(string endpoint, Func<object, string, bool, InspectionResult> handler, bool alsoAddSimpleMode = true) => throw new NotSupportedException();
            public void AddPostRoute<T>(string endpoint, Func<object, string, bool, InspectionResult<T>> handler, bool alsoAddSimpleMode = true) => throw new NotSupportedException();
        }

        /// <summary>The plug-in's project process: it keeps the proxies registered with it and the types it would host for them.</summary>
        private sealed class ProjectProcess : IProjectProcessController
        {
            public readonly List<(object Proxy, Type ServiceImplType)> Registered = new List<(object, Type)>();
            public TService GetService<TService>() => throw new NotSupportedException();
            public void Dispose() { }
            public void RegisterServiceProxy<TService>(IIpcProxy<TService> proxy, Type serviceImplType = null) where TService : class
                => Registered.Add((proxy, serviceImplType));
            public void Connect<TService>(TService service) where TService : class
                => Registered.Select(r => r.Proxy).OfType<IIpcProxy<TService>>().Single().Connect(service);
        }

        private sealed class GlobalInspector : IGlobalProjectProcessInspector
        {
            public readonly List<string> AskedDesigners = new List<string>();
            public Task<InspectionResult<DesignerDescription[]>> GetOpenDesigners()
                => Task.FromResult(new InspectionResult<DesignerDescription[]> { Result = new[] { new DesignerDescription { Id = "wf1", Path = "/p/Main.xaml" } } });
            public Task<InspectionResult<ActivityInstanceDescription[]>> GetAllActivities(string designerId = null)
            {
                AskedDesigners.Add(designerId);
                return Task.FromResult(new InspectionResult<ActivityInstanceDescription[]> { Result = new[] { new ActivityInstanceDescription { Id = "Assign_1" } } });
            }
        }

        private readonly ProjectProcess _projectProcess = new ProjectProcess();
        private readonly Routes _routes = new Routes();
        private readonly Mock<IBusinessProjectProcessInspector> _business = new Mock<IBusinessProjectProcessInspector>();

        private WorkflowPluginSatellite Start(string profile)
        {
            var pluginLocator = new Mock<IServiceLocator>();
            pluginLocator.Setup(l => l.ResolveType<IProjectProcessController>()).Returns(_projectProcess);
            var plugins = new Mock<ISimplifiedPluginManager>();
            plugins.Setup(p => p.GetPluginLocatorsWithService<IProjectProcessController>(false)).Returns(new[] { pluginLocator.Object });
            var projects = new Mock<IProjectService>();
            projects.Setup(p => p.CurrentProject).Returns(Mock.Of<IProject>(p => p.Directory == "/p"));

            var locator = new Mock<IAutomationSatelliteServiceLocator>();
            locator.Setup(l => l.ResolveService<IProfile>()).Returns(Mock.Of<IProfile>(p => p.ProfileKey == profile));
            locator.Setup(l => l.ResolveService<IProjectService>()).Returns(projects.Object);
            locator.Setup(l => l.ResolveService<ISimplifiedPluginManager>()).Returns(plugins.Object);

            var satellite = new WorkflowPluginSatellite();
            satellite.Initialize(locator.Object);
            satellite.RegisterRoutes(_routes);
            return satellite;
        }

        private InspectionResult<T> Call<T>(string route, object parameters = null, bool simpleMode = false)
            => ((Func<object, bool, InspectionResult<T>>)_routes.Get[route])(parameters, simpleMode);

        private static object Parameters(params (string Name, object Value)[] values)
        {
            IDictionary<string, object> parameters = new ExpandoObject();
            foreach (var (name, value) in values)
            {
                IDictionary<string, object> segment = new ExpandoObject();
                segment["Value"] = value;
                parameters[name] = segment;
            }
            return parameters;
        }

        [Fact]
        public void The_business_routes_and_inspector_come_only_with_the_Business_profile()
        {
            Start("Business");
            Assert.Equal(new[] { typeof(GlobalProjectProcessInspector), typeof(BusinessProjectProcessInspector) },
                _projectProcess.Registered.Select(r => r.ServiceImplType));
            Assert.IsType<GlobalProjectProcessInspectorShellEndpoint>(_projectProcess.Registered[0].Proxy);
            Assert.IsType<BusinessProjectProcessInspectorShellEndpoint>(_projectProcess.Registered[1].Proxy);
            Assert.Equal(10, _routes.Get.Count);
            Assert.Contains(Constants.GetDataManagerUri, _routes.Get.Keys);

            _projectProcess.Registered.Clear();
            _routes.Get.Clear();
            Start("Development");
            Assert.Equal(new[] { typeof(GlobalProjectProcessInspector) }, _projectProcess.Registered.Select(r => r.ServiceImplType));
            Assert.Equal(new[] { Constants.InspectOpenWorkflowsUri, Constants.InspectWorkflowUri }, _routes.Get.Keys);
        }

        [Fact]
        public void The_workflow_routes_answer_what_the_project_process_inspector_finds()
        {
            var inspector = new GlobalInspector();
            Start("Development");
            _projectProcess.Connect<IGlobalProjectProcessInspector>(inspector);

            Assert.Equal("/p/Main.xaml", Call<DesignerDescription[]>(Constants.InspectOpenWorkflowsUri).Result.Single().Path);
            Assert.Equal("Assign_1", Call<ActivityInstanceDescription[]>(Constants.InspectWorkflowUri, Parameters(("id", "wf1"))).Result.Single().Id);
            Call<ActivityInstanceDescription[]>(Constants.InspectWorkflowUri, Parameters(("id", null)));
            Assert.Equal(new[] { "wf1", null }, inspector.AskedDesigners);
        }

        [Fact]
        public void Once_disposed_the_workflow_routes_answer_nothing()
        {
            var satellite = Start("Development");
            _projectProcess.Connect<IGlobalProjectProcessInspector>(new GlobalInspector());
            satellite.Dispose();

            Assert.Null(Call<DesignerDescription[]>(Constants.InspectOpenWorkflowsUri));
            Assert.Null(Call<ActivityInstanceDescription[]>(Constants.InspectWorkflowUri, Parameters(("id", "wf1"))));
        }

        [Fact]
        public void The_business_routes_hand_their_segments_the_simple_mode_and_the_project_folder_to_the_inspector()
        {
            var menu = new InspectionResult<PopupMenuDescription> { Result = new PopupMenuDescription() };
            _business.Setup(b => b.GetEditorPopupMenuDescription("wf1", "Assign_1", 2, true)).ReturnsAsync(menu);
            var activated = new InspectionResult();
            _business.Setup(b => b.ActivateDecoratorMenuItem("wf1", "Assign_1", 2, 5)).ReturnsAsync(activated);
            var scenarios = new InspectionResult<CommonScenarioDescription[]>();
            _business.Setup(b => b.GetCommonScenarios("wf1", "Sequence_1", 0, "/p")).ReturnsAsync(scenarios);
            Start("Business");
            _projectProcess.Connect(_business.Object);

            Assert.Same(menu, Call<PopupMenuDescription>(Constants.GetDecoratorMenuItemsUri,
                Parameters(("workflowId", "wf1"), ("activityId", "Assign_1"), ("editorIndex", 2)), simpleMode: true));
            var activate = (Func<object, bool, InspectionResult>)_routes.Get[Constants.GetActivateDecoratorMenuItemsUri];
            Assert.Same(activated, activate(Parameters(("workflowId", "wf1"), ("activityId", "Assign_1"), ("editorIndex", 2), ("decoratorMenuItemIndex", 5)), false));
            Assert.Same(scenarios, Call<CommonScenarioDescription[]>(Constants.GetCommonScenariosUri,
                Parameters(("workflowId", "wf1"), ("parentId", "Sequence_1"), ("index", 0))));
        }

        [Fact]
        public void Menu_items_are_numbered_in_the_order_that_activation_walks_them()
        {
            var child = new NestedMenuItemDescription { Label = "Text" };
            var grandChild = new NestedMenuItemDescription { Label = "Number" };
            var parent = new NestedMenuItemDescription { Label = "Use saved value", Children = new[] { child, new NestedMenuItemDescription { Children = new[] { grandChild } } } };
            var menu = new[] { parent, new NestedMenuItemDescription { Label = "Clear" } };

            menu.WithIndex(new IndexGenerator());
            var walked = new List<NestedMenuItemDescription>();
            menu.WalkMenuItems(walked.Add);

            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, walked.Select(m => m.Index));
            Assert.Equal(new[] { "Use saved value", "Text", null, "Number", "Clear" }, walked.Select(m => m.Label));
        }

        [Fact]
        public void The_data_manager_is_numbered_workspace_first_then_each_section_with_its_items_and_their_menus()
        {
            var description = new DataManagerDescription
            {
                Workspace = new DataManagerItemDescription { MenuItems = new[] { new DataManagerMenuItemDescription(), new DataManagerMenuItemDescription() } },
                SavedValues = new DataManagerCategoryItemDescription
                {
                    Items = new[] { new DataManagerItemDescription { MenuItems = new[] { new DataManagerMenuItemDescription() } } }
                }
            };

            description.WithIndex(new IndexGenerator());

            Assert.Equal(0, description.Workspace.Index);
            Assert.Equal(new[] { 1, 2 }, description.Workspace.MenuItems.Select(m => m.Index));
            Assert.Equal(3, description.SavedValues.Index);
            Assert.Equal(4, description.SavedValues.Items[0].Index);
            Assert.Equal(5, description.SavedValues.Items[0].MenuItems[0].Index);
        }
    }
}
