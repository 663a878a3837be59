/*
 * Supplies the action buttons that a project item offers for test-case work, and registers two
 * editor-level commands that run or debug the active test case with its data variations. The
 * constructor builds one task command per action, pairing each handler with its can-execute check
 * and an analytics name, then registers the execution commands. EnumerateActions inspects the
 * item's type, class, data-variation state and mocking support to pick which prebuilt commands to
 * offer, passing the item along as the command parameter. The handlers mostly delegate to
 * converter, data-variation, import and mock-sync services. Creating a test case from a workflow
 * prompts for a template, creates the document, optionally creates a mock, rewires the test case
 * to invoke the target, and saves it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Plugin.Workflow.QA.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.QA.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.QA.Extensions;
using UiPath.Studio.Plugin.Workflow.QA.DataVariation;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Plugin.Workflow.QA.Commands;
using UiPath.Studio.Plugin.Workflow.QA.Document;
using UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.Plugin.Workflow.Shared.Document;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Project;
using UiPath.Studio.Plugin.Workflow.Service;

namespace UiPath.Studio.Plugin.Workflow.QA.Services
{
    /// <summary>
    /// Describes project-item actions as button descriptions; every command is built once and
    /// shared by all items, so per-item state travels only through the command parameter.
    /// </summary>
    internal class TestCaseProjectItemUIService : IActionUiService<IProjectItem>
    {
        /// <summary>
        /// Profile flag name; the create-test-case-for-workflow entry is offered only when this
        /// flag reads true.
        /// </summary>
        private const string CreateTestCaseForWorkflowFlagName = "ShowCreateTestCaseFromWorkflow";
        /// <summary>
        /// Resource keys passed to IResourceIconsService.GetBrushFromKey for the button and
        /// execution-command icons below.
        /// </summary>
        private const string BrushRunWithDataVariations = "DataVariationsStartWithoutDebuggingIcon";
        private const string BrushDebugWithDataVariations = "DataVariationsStartIcon";
        private const string ImportTestCasesUri = "ImportTestCaseIcon";
        private const string ConvertTestCaseToWorkflowIconUri = "XamlFileIcon";
        
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IDocumentService _documentService;
        private readonly IProjectService _projectService;
        private readonly IApplicationStateService _applicationStateService;
        private readonly IProfile _profile;
        private readonly ITemplateService _templateService;
        private readonly IDialogService _dialogService;
        private readonly IProjectItemRefactoringServiceProxy _refactoringServiceProxy;
        private readonly IMultiExecutionManagerService _multiExecutionManagerService;
        private readonly ITestCaseConverterService _testCaseConverterService;
        private readonly IExecutionCommandRepository<ExecutionCommandBase> _executionCommandRepository;
        private readonly IInputArgumentsProvider _inputArgumentsProvider;
        private readonly ICommandFactory _commandFactory;
        private readonly IDataVariationProviderService _dataVariationEditingService;
        private readonly IMockingManagementService _mockingManagementService;
        private readonly ArgumentExecutionCommand.Factory _argumentExecutionCommandFactory;
        private readonly IMockSyncService _mockSyncService;
        /// <summary>
        /// The commands below are created once in the constructor and reused for every item's
        /// buttons; each evaluates its own can-execute predicate against the item it receives.
        /// </summary>
        private readonly TaskCommand<IProjectItem> _importTestCasesCommand;
        private readonly TaskCommand<IProjectItem> _createTestCaseForWorkflowCommand;
        private readonly TaskCommand<IProjectItem> _convertTestCaseToWorkflowCommand;
        private readonly TaskCommand<IProjectItem> _convertWorkflowToTestCaseCommand;
        private readonly TaskCommand<IProjectItem> _addDataVariationCommand;
        private readonly TaskCommand<IProjectItem> _removeDataVariationCommand;
        private readonly TaskCommand<IProjectItem> _syncMockCommand;
        private readonly TaskCommand<IProjectItem> _syncMocksFolderCommand;

        public TestCaseProjectItemUIService(IResourceIconsService resourceIconsService, IDocumentService documentService,
            ICommandFactory commandFactory, IProjectService projectService, IApplicationStateService stateService,
            IImportService importService, IProfile profile, ITemplateService templateService,
            IDialogService dialogService, IProjectItemRefactoringServiceProxy refactoringServiceProxy,
            ArgumentExecutionCommand.Factory argumentExecutionCommandFactory,
            IExecutionCommandRepository<ExecutionCommandBase> executionCommandRepository,
            IInputArgumentsProvider inputArgumentsProvider, IMultiExecutionManagerService multiExecutionManagerService,
            ITestCaseConverterService testCaseConverterService, IDataVariationProviderService dataVariationEditingService,
            IMockingManagementService mockingManagementService, IMockSyncService mockSyncService)
        {
            _resourceIconsService = resourceIconsService;
            _documentService = documentService;
            _projectService = projectService;
            _applicationStateService = stateService;
            _templateService = templateService;
            _dialogService = dialogService;
            _profile = profile;
            _refactoringServiceProxy = refactoringServiceProxy;
            _executionCommandRepository = executionCommandRepository;
            _inputArgumentsProvider = inputArgumentsProvider;
            _argumentExecutionCommandFactory = argumentExecutionCommandFactory;
            _commandFactory = commandFactory;
            _multiExecutionManagerService = multiExecutionManagerService;
            _testCaseConverterService = testCaseConverterService;
            _dataVariationEditingService = dataVariationEditingService;
            _mockingManagementService = mockingManagementService;
            _mockSyncService = mockSyncService;

            // Import is wired straight to the import service's methods, so that service is not
            // kept in a field.
            _importTestCasesCommand = commandFactory
                .CreateTaskCommand<IProjectItem>(importService.Import, importService.CanImport).WithAnalytics("ImportTestCases");
            _createTestCaseForWorkflowCommand = commandFactory
                .CreateTaskCommand<IProjectItem>(CreateTestCaseForWorkflow, CanCreateTestCaseForWorkflow)
                .WithAnalytics("CreateTestCaseForWorkflow", null, true);
            _convertTestCaseToWorkflowCommand = commandFactory
                .CreateTaskCommand<IProjectItem>(ConvertTestCaseToWorkflow, CanConvertTestCaseToWorkflow).WithAnalytics("ConvertTestCaseToWorkflow", null, true);
            _convertWorkflowToTestCaseCommand = commandFactory
                .CreateTaskCommand<IProjectItem>(ConvertWorkflowToTestcase, CanConvertWorkflowToTestCase).WithAnalytics("ConvertWorkflowToTestcase", null, true);
            _addDataVariationCommand = commandFactory.CreateTaskCommand<IProjectItem>(AddDataVariation,
                CanAddDataVariation).WithAnalytics("AddDataVariationToTestCase", null, true);
            _removeDataVariationCommand = commandFactory.CreateTaskCommand<IProjectItem>(RemoveDataVariation,
                CanRemoveDataVariation).WithAnalytics("RemoveDataVariationFromTestCase", null, true);
            _syncMockCommand = commandFactory.CreateTaskCommand<IProjectItem>(SyncMock,
                CanSyncMock).WithAnalytics("SyncMock", null, true);
            _syncMocksFolderCommand = commandFactory.CreateTaskCommand<IProjectItem>(SyncMocksFolder,
                CanSyncMocksFolder).WithAnalytics("SyncMocks", null, true);
            // Must run last: it reads _commandFactory, _resourceIconsService,
            // _argumentExecutionCommandFactory and _executionCommandRepository, which are null
            // until the assignments above have run.
            AddExecuteCommands();
        }

        /// <summary>
        /// Yields zero or more buttons for the item. A plain openable workflow file can get
        /// create-test-case (flag permitting) and convert-to-test-case; an openable test case file
        /// gets add or remove data plus convert-to-workflow; folders and the root get import; with
        /// mocking available, mock files and mocking folders get a sync entry. The checks are not
        /// exclusive, so one item can match several blocks.
        /// </summary>
        public IEnumerable<ActionControlDescription> EnumerateActions(IProjectItem item)
        {
            // Openable means at least one of the document service's open options accepts the
            // item's path; test case and mock files are excluded so they are not offered
            // conversion to a test case.
            if (item.ProjectItemType == ProjectItemType.File && !(item is TestCaseFileProjectItem) && !(item is MockFileProjectItem) &&
                _documentService.GetOpenOptions().Any(op => op.CanHandlePath(item.Location)))
            {
                // A null profile or a missing or false flag both fail the comparison with true,
                // hiding the entry.
                if(_profile?.GetFlag(CreateTestCaseForWorkflowFlagName) == true)
                {
                    yield return CreateTestCaseForWorkflowControlDescription(item);
                }

                yield return ConvertWorkflowToTestCaseControlDescription(item);
            }
            
            if (item.ProjectItemType == ProjectItemType.File &&
                _documentService.GetOpenOptions().Any(op => op.CanHandlePath(item.Location)))
            {
                // Exactly one of add or remove is offered: for example a test case whose
                // DataVariationFileName is empty gets Add test data, while one with a file name
                // set gets Remove test data.
                if (item is TestCaseFileProjectItem testCaseImportModel)
                {
                    if (string.IsNullOrEmpty(testCaseImportModel.DataVariationFileName))
                        yield return AddDataVariationControlDescription(item);
                    else
                        yield return RemoveDataVariationControlDescription(item);
                    yield return ConvertTestCaseToWorkflowControlDescription(item);
                }
            }

            if ((item.ProjectItemType == ProjectItemType.Folder || item.ProjectItemType == ProjectItemType.Root))
                    yield return ImportTestCasesControlDescription(item);

            // Both sync entries also require the service to report that mocking is possible at
            // all.
            if (_mockSyncService.CanMock())
            {
                if (item.ProjectItemType == ProjectItemType.File 
                    && item is MockFileProjectItem)
                {
                    yield return SyncMockControlDescription(item);
                }

                // The item must both report the MockingFolder type and be a
                // MockingFolderProjectItem; a plain folder with that type gets no sync entry.
                if(item.ProjectItemType == ProjectItemType.MockingFolder
                   && item is MockingFolderProjectItem) 
                {
                    yield return SyncMocksFolderControlDescription(item);
                }
            }

        }

        private ActionControlDescription SyncMockControlDescription(IProjectItem item) => CreateCommandDescription(
                LocalizationResources.strings.SynchMock_MenuLabel,
                _syncMockCommand,
                item,
                "SynchronizeMockIcon");

        private ActionControlDescription SyncMocksFolderControlDescription(IProjectItem item) => CreateCommandDescription(
                LocalizationResources.strings.SynchMocks_MenuLabel,
                _syncMocksFolderCommand,
                item,
                "SynchronizeMockIcon");

        private ActionControlDescription CreateTestCaseForWorkflowControlDescription(IProjectItem item) => CreateCommandDescription(
                LocalizationResources.strings.CreateTestCaseForWorkflow_MenuLabel,
                _createTestCaseForWorkflowCommand,
                item,
                "TestCasePublishableIcon");

        private ActionControlDescription ConvertTestCaseToWorkflowControlDescription(IProjectItem item) => CreateCommandDescription(
                LocalizationResources.strings.ConvertToWorkflow_Command,
                _convertTestCaseToWorkflowCommand,
                item,
                ConvertTestCaseToWorkflowIconUri);

        private ActionControlDescription ConvertWorkflowToTestCaseControlDescription(IProjectItem item) => CreateCommandDescription(
            LocalizationResources.strings.ConvertToTestCase_Command,
            _convertWorkflowToTestCaseCommand,
            item,
            "TestCasePublishableIcon");

        private ActionControlDescription ImportTestCasesControlDescription(IProjectItem item) =>
            CreateCommandDescription(LocalizationResources.strings.ImportTestCases,
                _importTestCasesCommand, item, ImportTestCasesUri);

        private ActionControlDescription AddDataVariationControlDescription(IProjectItem projectItem) =>
            CreateCommandDescription(LocalizationResources.strings.AddTestData_Command,
                _addDataVariationCommand, projectItem, "DataDrivenTestCasePublishableIcon");

        private ActionControlDescription RemoveDataVariationControlDescription(IProjectItem projectItem) =>
            CreateCommandDescription(LocalizationResources.strings.RemoveTestData_Command,
                _removeDataVariationCommand, projectItem, "DataDrivenTestCasePublishableIcon");

        /// <summary>
        /// Every button is created enabled and visible; availability comes from the command's own
        /// can-execute predicate, which receives the item as parameter.
        /// </summary>
        private ActionControlDescription CreateCommandDescription(string label, ICommandBase command,
            IProjectItem commandParameter, string iconKey) =>
            new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = label,
                Command = command,
                CommandParameter = commandParameter,
                IconBrush = _resourceIconsService.GetBrushFromKey(iconKey)
            };

        /// <summary>
        /// Picks one of two template keys by the current project's expression language; a project
        /// that is not an IWorkflowProjectModel leaves the language null and so takes the
        /// non-CSharp key.
        /// </summary>
        private async Task CreateTestCaseForWorkflow(IProjectItem workflow)
        {
            var projectModel = _projectService.CurrentProject as IWorkflowProjectModel;
            var templateKey = projectModel?.ExpressionLanguage == UiPath.Project.ExpressionLanguage.CSharp ?
                "{A65B17E7-3F06-48FE-898D-12AA28585875}" :
                "{A65B17E7-3F06-48FE-898D-12AA28585874}";
            var template = _templateService.GetTemplate<IDocumentTemplate>(templateKey) as PromptableWorkflowTemplate;

            await CreateTestCaseFromWorkflow(template, workflow);
        }

        /// <summary>
        /// The parameter is ignored; availability depends only on invoke-workflow refactoring
        /// support and whether the project is editable.
        /// </summary>
        private bool CanCreateTestCaseForWorkflow(IProjectItem projectItem = null) => _refactoringServiceProxy.HasInvokeWorkflowSupport && _applicationStateService.CanEditProject();

        /// <summary>
        /// The template's location is preset to the workflow's directory before the prompt, so the
        /// new test case defaults to sitting beside the workflow it tests.
        /// </summary>
        private async Task CreateTestCaseFromWorkflow(PromptableWorkflowTemplate template, IProjectItem workflow)
        {
            template.Location = Path.GetDirectoryName(workflow.Location);

            _dialogService.ShowPrompt(template);
            // Result is read right after ShowPrompt; when it is false nothing is created.
            if (template.Result)
            {
                var testCaseDocument = await _documentService.CreateNewAsync(template);
                // A created document that is not a workflow document ends the operation silently,
                // before any mock is made.
                if (!(testCaseDocument is IWorkflowDocument testCase))
                    return;

                string invokedWorkflowPath = workflow.Location;

                // Only a test case template with CreateMock set creates a mock; a non-empty mock
                // path then replaces the workflow as the invoke target, while an empty path falls
                // back to the original workflow.
                if(template is PromptableTestCaseTemplate ptct && ptct.CreateMock)
                {
                    string mockPath = await _mockingManagementService.CreateMockAsync(workflow.Location);
                    if (!string.IsNullOrEmpty(mockPath))
                    {
                        invokedWorkflowPath = mockPath;
                    }
                }

                // The target is passed relative to the project directory. A true result saves the
                // test case; a false result throws a recoverable exception, leaving the newly
                // created document unsaved.
                if (_refactoringServiceProxy.ReplaceWriteLinesWithInvoke(testCase.WorkflowId,
                    invokedWorkflowPath.MakeRelative(_projectService.CurrentProject.Directory)))
                {
                    await _documentService.SaveAsync(testCase);
                }
                else
                    throw new RecoverableException(LocalizationResources.strings.InvalidTemplate);
            }
        }

        /// <summary>
        /// The conversion handlers and their checks delegate entirely to the test case converter
        /// service.
        /// </summary>
        private async Task ConvertTestCaseToWorkflow(IProjectItem projectItem)
        {
            await _testCaseConverterService.ConvertTestCaseToWorkflow(projectItem);
        }

        private bool CanConvertTestCaseToWorkflow(IProjectItem projectItem) => _testCaseConverterService.CanConvertTestCaseToWorkflow(projectItem);

        private async Task ConvertWorkflowToTestcase(IProjectItem projectItem)
        {
            await _testCaseConverterService.ConvertWorkflowToTestcase(projectItem);
        }

        private bool CanConvertWorkflowToTestCase(IProjectItem projectItem) => _testCaseConverterService.CanConvertWorkflowToTestCase(projectItem);

        /// <summary>
        /// Add and remove data variation, and their checks, delegate entirely to the data-variation
        /// service.
        /// </summary>
        private async Task AddDataVariation(IProjectItem projectItem)
        {
            await _dataVariationEditingService.AddDataVariation(projectItem);
        }

        private bool CanAddDataVariation(IProjectItem projectItem) => _dataVariationEditingService.CanAddDataVariation(projectItem);

        private async Task RemoveDataVariation(IProjectItem projectItem)
        {
            await _dataVariationEditingService.RemoveDataVariation(projectItem);
        }

        private bool CanRemoveDataVariation(IProjectItem projectItem) => _dataVariationEditingService.CanRemoveDataVariation(projectItem);

        /// <summary>
        /// Registers run-with-data-variation and debug-with-data-variation in the shared execution
        /// command repository; unlike the item commands these take no parameter and act on the
        /// active document.
        /// </summary>
        private void AddExecuteCommands()
        {
            _executionCommandRepository.Add(_argumentExecutionCommandFactory(_commandFactory.CreateTaskCommand(RunFileWithDataVariation, CanExecuteFileWithDataVariation),
                _resourceIconsService.GetBrushFromKey(BrushRunWithDataVariations),
                LocalizationResources.strings.RunWithDataVariation_Command,
                LocalizationResources.strings.RunWithDataVariation_Tooltip));
            _executionCommandRepository.Add(_argumentExecutionCommandFactory(_commandFactory.CreateTaskCommand(DebugFileWithDataVariation, CanDebugFileWithDataVariation),
                _resourceIconsService.GetBrushFromKey(BrushDebugWithDataVariations),
                LocalizationResources.strings.DebugWithDataVariation_Command,
                LocalizationResources.strings.DebugWithDataVariation_Tooltip));
        }

        /// <summary>
        /// Recomputed on every read from the currently active document: false when it does not
        /// convert to a test case file or when its data variation file name is null or empty.
        /// </summary>
        private bool HasDataVariation
        {
            get
            {
                var doc = _projectService.DocumentAsTestCaseFile(_documentService.ActiveDocument);
                return doc != null && !string.IsNullOrEmpty(doc.DataVariationFileName);
            }
        }
        /// <summary>
        /// Debug is allowed only when the active test case has data variations and the
        /// multi-execution service accepts debug mode for that document; the Start check below
        /// mirrors this.
        /// </summary>
        private bool CanDebugFileWithDataVariation() =>
            HasDataVariation && _multiExecutionManagerService.CanExecuteTestCaseWithDataVariation(
                ExecutionCommand.Debug, _documentService.ActiveDocument);

        private async Task DebugFileWithDataVariation()
        {
            await ExecuteCommandAsync(ExecutionCommand.Debug, _documentService.ActiveDocument);
        }

        private bool CanExecuteFileWithDataVariation() =>
            HasDataVariation && _multiExecutionManagerService.CanExecuteTestCaseWithDataVariation(
                ExecutionCommand.Start, _documentService.ActiveDocument);

        private async Task RunFileWithDataVariation()
        {
            await ExecuteCommandAsync(ExecutionCommand.Start, _documentService.ActiveDocument);
        }

        /// <summary>
        /// Rechecks the data variation at execution time and returns without running when the
        /// active document has none; a null argument provider from GetArguments also ends the call
        /// without executing.
        /// </summary>
        private async Task ExecuteCommandAsync(ExecutionCommand command, IDocument item)
        {
            if (!HasDataVariation)
                   return;
  
            var inputProvider = await _inputArgumentsProvider.GetArguments(item);
     
            if (inputProvider != null)
            {
                await _multiExecutionManagerService.ExecuteTestCaseWithDataVariation(command,item, inputProvider);
            }
        }
        /// <summary>
        /// Returns early when the sync service rejects the location, so direct invocation cannot
        /// sync an unsupported file.
        /// </summary>
        private async Task SyncMock(IProjectItem projectItem)
        {
            if (!CanSyncMock(projectItem))
                return;

            _mockSyncService.SyncMock(projectItem.Location);
        }

        private bool CanSyncMock(IProjectItem projectItem) => _mockSyncService.CanSyncMock(projectItem.Location);

        /// <summary>
        /// Collects every mock path under the folder first, then syncs each one through the same
        /// service call used for a single mock.
        /// </summary>
        private async Task SyncMocksFolder(IProjectItem projectItem)
        {
            if (!CanSyncMocksFolder(projectItem))
                return;
            var mocks = new List<string>();

            GetAllMocksPaths(mocks, projectItem);

            foreach (var mock in mocks)
            {
                _mockSyncService.SyncMock(mock);
            }
        }

        /// <summary>
        /// Uses the same service check as a single mock, applied to the folder's own location.
        /// </summary>
        private bool CanSyncMocksFolder(IProjectItem projectItem) => _mockSyncService.CanSyncMock(projectItem.Location);

        /// <summary>
        /// Appends the root's location if the root is a mock file, adds each child mock file, and
        /// recurses only into child mocking folders, so mocks inside other kinds of folders are not
        /// collected. Recursive calls receive folders, not mock files, so the root check does not
        /// add a path twice.
        /// </summary>
        private void GetAllMocksPaths(List<string> mocks, IProjectItem root)
        {
            if(root is MockFileProjectItem)
            {
                mocks.Add(root.Location);
            }

            foreach (var child in root.GetChildren())
            {
                if (child is MockFileProjectItem)
                {
                    mocks.Add(child.Location);
                }

                if (child is MockingFolderProjectItem)
                {
                    GetAllMocksPaths(mocks, child);
                }
            }
        }
    }
}
