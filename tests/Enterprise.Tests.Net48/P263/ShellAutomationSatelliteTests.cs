using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Moq;
using UiPath.Automation.Plugin.Shell.Satellite;
using UiPath.Automation.Plugin.Shell.Satellite.Models;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.Studio.App.Desktop.Commands;
using UiPath.Studio.App.Desktop.Console;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Core.StudioApplication;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;
using Xunit;

namespace Enterprise.Tests.P263
{
    /// <summary>The shell's automation routes: the studio's state, opening and closing projects, running them.</summary>
    public class ShellAutomationSatelliteTests
    {
        private sealed class Dispatcher : IDispatcherService
        {
            public event System.Windows.Threading.DispatcherUnhandledExceptionEventHandler DispatcherUnhandledException { add { } remove { } }
            public void Invoke(Action action, bool traceExceptions = false) => action();
            public void BeginInvoke(Action action, bool onlyBeginInvokeWhenNoAccess = true) => action();
            public Task InvokeAsync(Action action) { action(); return Task.CompletedTask; }
            public Task<T> InvokeAsync<T>(Func<T> func) => Task.FromResult(func());
            public Task<T> InvokeAsync<T>(Func<Task<T>> func) => func();
        }

        /// <summary>Starts a run that ends on another thread with the state and error given; its message boxes are its own.</summary>
        private sealed class Executions : IExecutionManagerService
        {
            private readonly IMessageBoxService _messageBoxService = Mock.Of<IMessageBoxService>();
            public IMessageBoxService MessageBoxes => _messageBoxService;
            public ExecutionState EndState { get; set; } = ExecutionState.Completed;
            public string Error { get; set; }
            public ExecutionParameters Started { get; private set; }
            public ExecutionState State => ExecutionState.Stopped;
            public bool IsAvailable => true;
            public event EventHandler<ExecutionStateChangedEventArgs> ExecutionStateChanged;
            public event EventHandler<ErrorArgs> ErrorReceived;

public bool CanExecuteCommand(ExecutionCommand command) => true;
            public bool CanExecuteCommand(ExecutionCommand command, object target) => true;
            public event EventHandler StopRequested { add { } remove { } }
                        public Task ProcessExecutionCommand(ExecutionCommand command, object target = null, object parameters = null)
            {
                Started = (ExecutionParameters)parameters;
                Task.Run(() =>
                {
                    if (Error != null)
                    {
                        ErrorReceived?.Invoke(this, new ErrorArgs { ErrorMessage = Error, ErrorDetails = "at Main.xaml" });
                    }

                    ExecutionStateChanged?.Invoke(this, new ExecutionStateChangedEventArgs(EndState));
                });
                return Task.CompletedTask;
            }
        }

        private readonly Mock<IProjectService> _projects = new Mock<IProjectService>();
        private readonly Mock<IBusyService> _busy = new Mock<IBusyService>();
        private readonly Mock<IOpenCloseCommandsService> _openClose = new Mock<IOpenCloseCommandsService>();
        private readonly Mock<IStudioApplication> _application = new Mock<IStudioApplication>();
        private readonly Executions _executions = new Executions();
        private readonly Dictionary<string, Delegate> _routes = new Dictionary<string, Delegate>();

        private ShellAutomationSatellite Start(string profile)
        {
            var locator = new Mock<IAutomationSatelliteServiceLocator>();
            locator.Setup(l => l.ResolveService<IProjectService>()).Returns(_projects.Object);
            locator.Setup(l => l.ResolveService<IBusyService>()).Returns(_busy.Object);
            locator.Setup(l => l.ResolveService<IProfile>()).Returns(Mock.Of<IProfile>(p => p.ProfileKey == profile));
            locator.Setup(l => l.ResolveService<IDispatcherService>()).Returns(new Dispatcher());
            locator.Setup(l => l.ResolveService<IOpenCloseCommandsService>()).Returns(_openClose.Object);
            locator.Setup(l => l.ResolveService<IExecutionManagerService>()).Returns(_executions);
            locator.Setup(l => l.ResolveService<IStudioApplication>()).Returns(_application.Object);
            var routes = new Mock<IRouteRegistration>();
            routes.Setup(r => r.AddGetRoute(It.IsAny<string>(), It.IsAny<Func<object, bool, InspectionResult<StudioStateDescription>>>(), true))
                .Callback<string, Func<object, bool, InspectionResult<StudioStateDescription>>, bool>((route, handler, _) => _routes[route] = handler);
            routes.Setup(r => r.AddPostRoute(It.IsAny<string>(), It.IsAny<Func<object, string, bool, InspectionResult<StudioStateDescription>>>(), true))
                .Callback<string, Func<object, string, bool, InspectionResult<StudioStateDescription>>, bool>((route, handler, _) => _routes[route] = handler);
            routes.Setup(r => r.AddGetRoute(It.IsAny<string>(), It.IsAny<Func<object, bool, InspectionResult<ProjectRunDescription>>>(), true))
                .Callback<string, Func<object, bool, InspectionResult<ProjectRunDescription>>, bool>((route, handler, _) => _routes[route] = handler);
            routes.Setup(r => r.AddGetRoute(It.IsAny<string>(), It.IsAny<Func<object, bool, InspectionResult<ProjectExplorerMenuItemDescription[]>>>(), true))
                .Callback<string, Func<object, bool, InspectionResult<ProjectExplorerMenuItemDescription[]>>, bool>((route, handler, _) => _routes[route] = handler);
            routes.Setup(r => r.AddGetRoute(It.IsAny<string>(), It.IsAny<Func<object, bool, InspectionResult<GenericResultDescription>>>(), true))
                .Callback<string, Func<object, bool, InspectionResult<GenericResultDescription>>, bool>((route, handler, _) => _routes[route] = handler);

            var satellite = new ShellAutomationSatellite();
            satellite.Initialize(locator.Object);
            satellite.RegisterRoutes(routes.Object);
            return satellite;
        }

        private StudioStateDescription State(string route = "/shell/inspect/studio")
            => ((Func<object, bool, InspectionResult<StudioStateDescription>>)_routes[route])(null, false).Result;

        [Fact]
        public void The_project_explorer_routes_are_left_out_in_the_Business_profile()
        {
            Start("Business");
            Assert.Equal(5, _routes.Count);
            Assert.DoesNotContain("/shell/studio-pro/inspect/project-model", _routes.Keys);

            _routes.Clear();
            Start("Development");
            Assert.Equal(7, _routes.Count);
            Assert.Contains("/shell/studio-pro/inspect/invoke-command/{menuItemName}/{operationItemName}", _routes.Keys);
        }

        [Fact]
        public void The_studio_is_busy_until_it_has_loaded_and_then_while_its_busy_service_is_and_shows_the_open_project()
        {
            _projects.Setup(p => p.CurrentProject).Returns(Mock.Of<IProject>(p => p.DisplayName == "Invoices" && p.FilePath == "/p/project.json"));
            Start("Development");

            Assert.True(State().IsBusy);
            _application.Raise(a => a.LoadingCompleted += null, EventArgs.Empty);
            var state = State();
            Assert.False(state.IsBusy);
            Assert.Equal("Development", state.Profile);
            Assert.Equal("Invoices", state.CurrentProject.Name);
            Assert.Equal("/p/project.json", state.CurrentProject.Path);

            _busy.Setup(b => b.IsBusy).Returns(true);
            Assert.True(State().IsBusy);
        }

        [Fact]
        public void Opening_and_closing_a_project_go_through_the_open_close_commands_and_answer_the_new_state()
        {
            _openClose.Setup(o => o.OpenPath("/p/project.json")).Returns(Task.CompletedTask);
            _openClose.Setup(o => o.TryCloseCurrentProject(null)).ReturnsAsync(true);
            Start("Development");

            var opened = ((Func<object, string, bool, InspectionResult<StudioStateDescription>>)_routes["/shell/project/open"])(null, "/p/project.json", false);
            Assert.Equal("Development", opened.Result.Profile);
            Assert.Equal("Development", State("/shell/project/close").Profile);
            _openClose.Verify(o => o.OpenPath("/p/project.json"), Times.Once);
            _openClose.Verify(o => o.TryCloseCurrentProject(null), Times.Once);
        }

        [Fact]
        public void A_run_waits_for_its_end_and_reports_its_error_and_no_message_box_of_the_run_opens()
        {
            Start("Development");
            Assert.IsType<NoOpConsoleMessageBoxService>(_executions.MessageBoxes);

            _executions.EndState = ExecutionState.Faulted;
            _executions.Error = "Selector not found";
            var run = ((Func<object, bool, InspectionResult<ProjectRunDescription>>)_routes["/shell/project/runPip"])(null, false).Result;
            Assert.Equal("Selector not found", run.ErrorMessage);
            Assert.Equal("at Main.xaml", run.ErrorDetails);
            Assert.True(_executions.Started.RunInChildSession);

            _executions.EndState = ExecutionState.Completed;
            _executions.Error = null;
            var second = ((Func<object, bool, InspectionResult<ProjectRunDescription>>)_routes["/shell/project/run"])(null, false).Result;
            Assert.Null(second.ErrorMessage);
            Assert.False(_executions.Started.RunInChildSession);
        }
    }
}
