using System;
using System.IO.Abstractions.TestingHelpers;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.TestManagement.Services;
using UiPath.Studio.Plugin.TestManagement.Settings;
using UiPath.Studio.Plugin.TestManagement.Utils.SAPSolutionManagerCommandLine;
using UiPath.Studio.Plugin.TMH.Services;
using UiPath.Studio.Plugin.TMH.Utils;
using UiPath.Studio.Plugin.TMH.ViewModels;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.TMHApi;
using UiPath.Studio.TMHApi.Models;
using Xunit;
using ISettingsService = UiPath.Studio.Plugin.TMH.Services.ISettingsService;

namespace Enterprise.Tests.P386
{
    /// <summary>The test manager plug-in: a project's test manager settings, the dialogs' create and link jobs, and the registration tool's exit codes.</summary>
    public class TestManagerPluginTests
    {
        private const string ProjectDirectory = "/proj";
        private const string TestCasePath = "/proj/Login.xaml";

        private readonly MockFileSystem _fileSystem = new MockFileSystem();
        private readonly TestCaseFileInfo _testCase = new TestCaseFileInfo("Login.xaml");
        private readonly Mock<IWorkflowProjectModel> _project = new Mock<IWorkflowProjectModel>();

        public TestManagerPluginTests()
        {
            _project.SetupGet(p => p.Directory).Returns(ProjectDirectory);
            _project.Setup(p => p.GetFileInfo(TestCasePath)).Returns(_testCase);
        }

        private SettingsService OpenSettings()
        {
            var settings = new SettingsService(_fileSystem);
            settings.InitializeProject(_project.Object);
            return settings;
        }

        private static ICommandFactory Commands() => new CommandFactory(Mock.Of<IAnalyticsProvider>());

        [Fact]
        public void The_project_settings_are_saved_under_the_project_and_read_back_by_the_next_session()
        {
            var settings = OpenSettings();
            Assert.True(_fileSystem.File.Exists("/proj/.tmh/config.json"));
            var changes = new System.Collections.Generic.List<string>();
            settings.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            settings.SetTestManagerBasePath("http://tm.local");
            settings.SetDefaultProject(new TestManagerProject { Id = "p1", Name = "Demo", Key = "DM" });
            settings.SetTestManagerIssueKey(_testCase.TestCaseId, "tc-1");

            Assert.Contains(settings.NameOfTestManagerIssueKey, changes);
            var next = OpenSettings();
            Assert.Equal("http://tm.local", next.TestManagerBasePath);
            Assert.True(next.DefaultProject.Equals(new TestManagerProject { Id = "p1", Name = "Demo", Key = "DM" }));
            Assert.True(next.TryGetTestManagerIssueKey(_testCase.TestCaseId, out var key));
            Assert.Equal("tc-1", key);
        }

        [Fact]
        public void A_link_is_never_overwritten_and_settings_need_an_open_project()
        {
            var settings = OpenSettings();
            settings.SetTestManagerIssueKey(_testCase.TestCaseId, "tc-1");
            Assert.Throws<RecoverableException>(() => settings.SetTestManagerIssueKey(_testCase.TestCaseId, "tc-2"));
            Assert.Throws<RecoverableException>(() => settings.ResetTestManagerIssueKey(Guid.NewGuid()));

            settings.ResetProject();
            Assert.Throws<RecoverableException>(() => settings.SetTestManagerBasePath("http://tm.local"));
            Assert.False(settings.TryGetTestManagerIssueKey(_testCase.TestCaseId, out var key));
            Assert.Null(key);
        }

        [Fact]
        public void The_ribbon_commands_follow_the_active_test_case_and_its_link()
        {
            var settings = new SettingsService(_fileSystem);
            var projectService = new Mock<IProjectService>();
            projectService.SetupGet(p => p.CurrentProject).Returns(_project.Object);
            var document = Mock.Of<IDocument>(d => d.FilePath == TestCasePath);
            var documentService = Mock.Of<IDocumentService>(d => d.ActiveDocument == document);
            // No window factory: its stand-in would need WPF's windows, which Mono lacks (the dialogs are not opened here).
            var service = new TestManagerService(settings, projectService.Object, documentService, Mock.Of<IApplicationStateService>(a => a.CanEditProject()),
                null, Mock.Of<IProcessService>(), Mock.Of<ITestManagerApiClientFactory>(), null, null);

            // Opening the project loads its settings.
            projectService.Raise(p => p.ProjectOpened += null, new ProjectEventArgs(_project.Object));
            Assert.False(service.CanExecuteCreateTestIssue());
            settings.SetTestManagerBasePath("http://tm.local");
            Assert.True(service.CanExecuteCreateTestIssue());
            Assert.True(service.CanExecuteLinkTestIssue());
            Assert.False(service.CanExecuteUnlinkTestIssue());
            Assert.False(service.CanExecuteOpenTestIssue());

            settings.SetTestManagerIssueKey(_testCase.TestCaseId, "tc-1");
            Assert.False(service.CanExecuteLinkTestIssue());
            Assert.True(service.CanExecuteUnlinkTestIssue());
            Assert.True(service.CanExecuteOpenTestIssue());

            service.UnlinkTestIssue().Wait();
            Assert.False(settings.TryGetTestManagerIssueKey(_testCase.TestCaseId, out _));
            Assert.True(service.CanExecuteLinkTestIssue());
            Assert.Equal("http://tm.local", service.GetTestManagerPath().Result);
            Assert.Equal("http://tm.local/tmh/testcases/tc%201", TestManagerService.GetTestCaseUrl("http://tm.local/tmh", "tc 1"));
        }

        [Fact]
        public void Creating_a_test_case_in_the_default_project_links_it_to_the_automation()
        {
            var settings = OpenSettings();
            settings.SetTestManagerBasePath("http://tm.local");
            settings.SetDefaultProject(new TestManagerProject { Id = "p1", Name = "Demo", Key = "DM" });
            var client = new Mock<ITestManagerApiClient>();
            client.Setup(c => c.CreateTestCase("p1", "", "Login", "", _testCase.TestCaseId.ToString(), It.IsAny<CancellationToken>())).ReturnsAsync(new Testcase { Id = "srv-1" });
            var factory = Mock.Of<ITestManagerApiClientFactory>(f => f.CreateOrResolve("http://tm.local", It.IsAny<CancellationToken>()) == Task.FromResult(client.Object));
            var viewModel = new CreateTestManagerTestCaseViewModel(factory, settings, Commands(), Mock.Of<IDispatcherService>(), Mock.Of<IMessageBoxService>(), _testCase.TestCaseId, "Login", "Billing");
            bool? completed = null;
            viewModel.Completed += (s, e) => completed = e.IsSuccessful;

            Assert.Equal("Demo (DM)", viewModel.SelectedProjectText);
            viewModel.OkCommand.ExecuteAsync().Wait();

            Assert.True(completed);
            client.Verify(c => c.SetAutomationId("srv-1", _testCase.TestCaseId.ToString(), "Login", "Billing", It.IsAny<CancellationToken>()));
            Assert.True(settings.TryGetTestManagerIssueKey(_testCase.TestCaseId, out var key));
            Assert.Equal("srv-1", key);
        }

        [Fact]
        public void Linking_takes_the_chosen_test_case_and_short_searches_only_hint_for_more()
        {
            var settings = OpenSettings();
            settings.SetTestManagerBasePath("http://tm.local");
            var client = new Mock<ITestManagerApiClient>();
            var factory = Mock.Of<ITestManagerApiClientFactory>(f => f.CreateOrResolve("http://tm.local", It.IsAny<CancellationToken>()) == Task.FromResult(client.Object));
            var viewModel = new LinkTestManagerTestCaseViewModel(factory, settings, Commands(), Mock.Of<IDispatcherService>(), Mock.Of<IMessageBoxService>(), _testCase.TestCaseId, "Login", "Billing");

            viewModel.SelectedProjectText = "De";
            viewModel.SearchProjectsTextChanged();
            Assert.IsType<AutoCompleteBoxMoreItem>(Assert.Single(viewModel.ProjectItems));
            Assert.True(viewModel.ProjectIsPopupOpen);
            Assert.False(viewModel.OkCommand.CanExecute());

            viewModel.SelectedTestCase = new Testcase { Id = "srv-2", Key = "T-2", Name = "Login" };
            viewModel.OkCommand.ExecuteAsync().Wait();

            client.Verify(c => c.SetAutomationId("srv-2", _testCase.TestCaseId.ToString(), "Login", "Billing", It.IsAny<CancellationToken>()));
            Assert.True(settings.TryGetTestManagerIssueKey(_testCase.TestCaseId, out var key));
            Assert.Equal("srv-2", key);
        }

        [Fact]
        public void The_registration_tool_exit_codes_map_to_their_messages_and_unknown_codes_to_the_unknown_error()
        {
            Assert.Equal(ExitCode.RegasmNotFound, ExitCodeHelper.FromInt(2));
            Assert.Equal(ExitCode.UnknownError, ExitCodeHelper.FromInt(42));
            Assert.Equal(UiPath.Studio.Plugin.TestManagement.LocalizationResources.strings.SAPCommandLine_ExitCodes_RegasmNotFound, ExitCode.RegasmNotFound.ToLocalizedString());
            Assert.False(string.IsNullOrEmpty(ExitCodeHelper.FromInt(42).ToLocalizedString()));
        }
    }
}
