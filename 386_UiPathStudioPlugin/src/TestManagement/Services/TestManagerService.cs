using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.TMH.Dialogs;
using UiPath.Studio.Plugin.TMH.Services;
using UiPath.Studio.Plugin.TMH.ViewModels;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.TMHApi;
using ISettingsService = UiPath.Studio.Plugin.TMH.Services.ISettingsService;

namespace UiPath.Studio.Plugin.TestManagement.Services
{
    /// <summary>
    /// The ribbon's test manager commands for the test case being edited (the active document, when the
    /// project registers it as a test case): create a test manager test case for it, link it to one,
    /// open the linked one, or unlink it. It loads the open project's test manager settings, and the
    /// links are kept there by local test case id.
    /// </summary>
    public class TestManagerService : ITestManagerService
    {
        private const string TestCaseUrlPath = "testcases/";

        private readonly IProjectService _projectService;
        private readonly IDocumentService _documentService;
        private readonly IApplicationStateService _applicationStateService;
        private readonly IWindowFactory _windowFactory;
        private readonly IProcessService _processService;
        private readonly ITestManagerApiClientFactory _testManagerApiClientFactory;
        private readonly CreateTestManagerTestCaseViewModel.Factory _createTestCaseViewModelFactory;
        private readonly LinkTestManagerTestCaseViewModel.Factory _linkTestCaseViewModelFactory;

        public TestManagerService(
            ISettingsService settingsService,
            IProjectService projectService,
            IDocumentService documentService,
            IApplicationStateService applicationStateService,
            IWindowFactory windowFactory,
            IProcessService processService,
            ITestManagerApiClientFactory testManagerApiClientFactory,
            CreateTestManagerTestCaseViewModel.Factory createTestCaseViewModelFactory,
            LinkTestManagerTestCaseViewModel.Factory linkTestCaseViewModelFactory)
        {
            SettingsService = settingsService;
            _projectService = projectService;
            _documentService = documentService;
            _applicationStateService = applicationStateService;
            _windowFactory = windowFactory;
            _processService = processService;
            _testManagerApiClientFactory = testManagerApiClientFactory;
            _createTestCaseViewModelFactory = createTestCaseViewModelFactory;
            _linkTestCaseViewModelFactory = linkTestCaseViewModelFactory;

            _projectService.ProjectOpened += (s, e) => SettingsService.InitializeProject(_projectService.CurrentProject as IWorkflowProjectModel);
            _projectService.ProjectClosed += (s, e) => SettingsService.ResetProject();
        }

        public ISettingsService SettingsService { get; }

        /// <summary>An unlinked test case, in a project that can be edited, with the test manager's address set.</summary>
        public bool CanExecuteCreateTestIssue() => CanLink();

        public bool CanExecuteLinkTestIssue() => CanLink();

        public bool CanExecuteOpenTestIssue() => IsConnected() && TryGetActiveIssueKey(out _);

        public bool CanExecuteUnlinkTestIssue() => TryGetActiveIssueKey(out _);

        public Task CreateTestIssue(CancellationToken cancellationToken = default)
        {
            if (TryGetActiveTestCase(out var testCaseId, out var testCaseName))
            {
                var viewModel = _createTestCaseViewModelFactory(testCaseId, testCaseName, ProjectName);
                _windowFactory.ShowDialog(new CreateTestManagerTestcaseWindow(viewModel), viewModel);
            }

            return Task.CompletedTask;
        }

        public Task CreateTestIssueUnattended(CancellationToken cancellationToken = default)
        {
            return TryGetActiveTestCase(out var testCaseId, out var testCaseName)
                ? CreateTestIssueUnattended(testCaseId, testCaseName, cancellationToken)
                : Task.CompletedTask;
        }

        /// <summary>
        /// Creates the test case in the project's default test manager project and links it; without a
        /// default project or the test manager's address, nothing is created. A failure is traced.
        /// </summary>
        public async Task CreateTestIssueUnattended(Guid testCaseId, string testCaseName, CancellationToken cancellationToken = default)
        {
            var defaultProject = SettingsService.DefaultProject;
            if (defaultProject == null || !IsConnected())
            {
                return;
            }

            try
            {
                var client = await _testManagerApiClientFactory.CreateOrResolve(SettingsService.TestManagerBasePath, cancellationToken);
                var testCase = await client.CreateTestCase(defaultProject.Id, string.Empty, testCaseName, string.Empty, testCaseId.ToString(), cancellationToken);
                await client.SetAutomationId(testCase.Id, testCaseId.ToString(), testCaseName, ProjectName, cancellationToken);
                SettingsService.SetTestManagerIssueKey(testCaseId, testCase.Id);
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }

        public Task LinkTestIssue(CancellationToken cancellationToken = default)
        {
            if (TryGetActiveTestCase(out var testCaseId, out var testCaseName))
            {
                var viewModel = _linkTestCaseViewModelFactory(testCaseId, testCaseName, ProjectName);
                _windowFactory.ShowDialog(new LinkTestManagerTestCaseWindow(viewModel), viewModel);
            }

            return Task.CompletedTask;
        }

        /// <summary>Opens the linked test case's page of the test manager in the browser.</summary>
        public void OpenTestIssue()
        {
            if (TryGetActiveIssueKey(out var issueKey))
            {
                _processService.Start(new ProcessStartInfo(GetTestCaseUrl(SettingsService.TestManagerBasePath, issueKey)) { UseShellExecute = true });
            }
        }

        public Task UnlinkTestIssue(CancellationToken cancellationToken = default)
        {
            if (TryGetActiveTestCase(out var testCaseId, out _))
            {
                SettingsService.ResetTestManagerIssueKey(testCaseId);
            }

            return Task.CompletedTask;
        }

        public Task<string> GetTestManagerPath(CancellationToken cancellationToken = default) => Task.FromResult(SettingsService.TestManagerBasePath);

        /// <summary>The test case's page under the test manager's address: {base}/testcases/{key}.</summary>
        internal static string GetTestCaseUrl(string basePath, string issueKey)
        {
            var baseUri = new Uri(basePath.TrimEnd('/') + "/");
            return new Uri(baseUri, TestCaseUrlPath + Uri.EscapeDataString(issueKey)).AbsoluteUri;
        }

        private string ProjectName => (_projectService.CurrentProject as IWorkflowProjectModel)?.InternalProject?.Name;

        private bool IsConnected() => !string.IsNullOrEmpty(SettingsService.TestManagerBasePath);

        private bool CanLink() => IsConnected() && _applicationStateService.CanEditProject()
            && TryGetActiveTestCase(out var testCaseId, out _) && !SettingsService.TryGetTestManagerIssueKey(testCaseId, out _);

        /// <summary>The test manager's key of the test case open in the active document, when it is linked.</summary>
        private bool TryGetActiveIssueKey(out string issueKey)
        {
            issueKey = null;
            return TryGetActiveTestCase(out var testCaseId, out _) && SettingsService.TryGetTestManagerIssueKey(testCaseId, out issueKey);
        }

        private bool TryGetActiveTestCase(out Guid testCaseId, out string testCaseName)
        {
            testCaseId = Guid.Empty;
            testCaseName = null;
            var filePath = _documentService.ActiveDocument?.FilePath;
            if (filePath == null || !((_projectService.CurrentProject as IWorkflowProjectModel)?.GetFileInfo(filePath) is TestCaseFileInfo testCase))
            {
                return false;
            }

            testCaseId = testCase.TestCaseId;
            testCaseName = Path.GetFileNameWithoutExtension(testCase.FileName);
            return true;
        }
    }
}
