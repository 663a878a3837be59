/*
 * Serves requests from a Solman client to create or open test-case workflows in the current Studio
 * project, and reports changes to the opened test case back through a callback taken from the
 * incoming message. OpenTestCase stores that callback and records a single connected test case in
 * _connectedTestCase, which sets SolmanIsConnected. While connected, the document-service handlers
 * watch saves, closes and opens of that file: saves send its name, id, project and arguments to
 * the callback, and InOut arguments block saving. ReturnToSolman, also run when a project closes,
 * closes the test case's editor, sends a DontSave update if no save was reported, and clears the
 * connection. UI work runs through the dispatcher service.
 */
using Ipc = UiPath.CoreIpc;
using System;
using System.Activities.XamlIntegration;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Abstractions;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.TestManagement.Dialogs;
using UiPath.Studio.Plugin.TestManagement.LocalizationResources;
using UiPath.Studio.Plugin.TestManagement.ViewModels;
using UiPath.Studio.Plugin.Workflow.CSharp.Utilities;
using UiPath.Studio.Plugin.Workflow.QA.Properties;
using UiPath.Studio.Plugin.Workflow.Serializer;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Shared;
using UiPath.Shared;
using UiPath.Studio.Interfaces.SolutionManager.Entities;
using UiPath.Studio.Interfaces.SolutionManager;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.TestManagement.Services;
using Argument = UiPath.Studio.Interfaces.SolutionManager.Entities.Argument;
using ArgumentDirection = System.Activities.ArgumentDirection;
using SolmanArgumentDirection = UiPath.Studio.Interfaces.SolutionManager.Entities.ArgumentDirection;

namespace UiPath.Studio.Plugin.TMH.Services
{
    /// <summary>
    /// SolmanIsConnected raises PropertyChanged through the dispatcher, so bindings can react when
    /// a connection starts or ends.
    /// </summary>
    internal class SolmanService : ISolmanService, INotifyPropertyChanged
    {
        /// <summary>
        /// Replaced on every OpenTestCase call and left null when that call has no message; while
        /// it is null the saved and opened handlers do nothing.
        /// </summary>
        private IStudioServiceCallback _studioServiceCallback;
        private readonly IDispatcherService _dispatcherService;
        private readonly IFileSystem _fileSystem;
        private readonly IProjectUIService _projectUIService;
        private readonly IProjectService _projectService;
        private readonly IDocumentService _documentService;
        private readonly IOpenCloseCommandsService _openCloseCommandsService;
        private readonly IApplicationStateService _applicationStateService;
        private readonly IWindowFactory _windowsFactory;
        private readonly ITestManagerService _testManagerService;
        private readonly OpenOrCreateTestAutomationProjectViewModel.Factory _openOrCreatetTestAutomationProjectFactory;
        private readonly WaitForSolmanViewModel.Factory _waitForSolmanViewModelFactory;
        private readonly IRibbonManagementService _ribbonManagementService;
        private readonly IApplicationWindowStateService _applicationWindowStateService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly Analytics.Contracts.IAnalyticsProvider _analyticsProvider;

        /// <summary>
        /// Null until the first OpenTestCase connects, and set back to null by ReturnToSolman; the
        /// handlers read it only after checking SolmanIsConnected.
        /// </summary>
        private TestCaseInfo _connectedTestCase;
        /// <summary>
        /// True only while ReturnToSolman is closing the editor, so a save made during that close
        /// is reported as SaveAndClose instead of Save.
        /// </summary>
        private bool _returningToSolman;
        /// <summary>
        /// Cleared when ReturnToSolman starts and set by DocumentSaved; if it is still false once
        /// the editor has closed, ReturnToSolman sends a DontSave update so the caller still hears
        /// back.
        /// </summary>
        private bool _solmanNotifiedOfSave;
        
        private bool _solmanIsConnected;
        /// <summary>
        /// Set true by ConnectSolman and false by SendTestCaseInfoToSolman before each update is
        /// sent, so after the first reported save the handlers and ReturnToSolman ignore the test
        /// case until it is opened again.
        /// </summary>
        public bool SolmanIsConnected
        {
            get => _solmanIsConnected;
            private set
            {
                _solmanIsConnected = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// The document and project handlers are attached here once and stay inert until a test
        /// case is connected; DocumentOpened is attached separately by OpenTestCase.
        /// </summary>
        public SolmanService(
            IDispatcherService dispatcherService,
            IFileSystem fileSystem,
            IProjectUIService projectUIService,
            IProjectService projectService,
            IApplicationStateService applicationStateService,
            IWindowFactory windowsFactory,
            IDocumentService documentService,
            IOpenCloseCommandsService openCloseCommandsService,
            OpenOrCreateTestAutomationProjectViewModel.Factory openOrCreatetTestAutomationProjectFactory,
            WaitForSolmanViewModel.Factory waitForSolmanViewModelFactory,
            ITestManagerService testManagerService,
            IRibbonManagementService ribbonManagementService,
            IApplicationWindowStateService applicationWindowStateService,
            IMessageBoxService messageBoxService,
            Analytics.Contracts.IAnalyticsProvider analyticsProvider)
        {
            _dispatcherService = dispatcherService;
            _fileSystem = fileSystem;
            _projectUIService = projectUIService;
            _projectService = projectService;
            _documentService = documentService;
            _openCloseCommandsService = openCloseCommandsService;
            _applicationStateService = applicationStateService;
            _windowsFactory = windowsFactory;
            _openOrCreatetTestAutomationProjectFactory = openOrCreatetTestAutomationProjectFactory;
            _waitForSolmanViewModelFactory = waitForSolmanViewModelFactory;
            _testManagerService = testManagerService;
            _ribbonManagementService = ribbonManagementService;
            _applicationWindowStateService = applicationWindowStateService;
            _messageBoxService = messageBoxService;
            _analyticsProvider = analyticsProvider;
            
            _documentService.DocumentSaving += DocumentService_DocumentSaving;
            _documentService.DocumentSaved += DocumentService_DocumentSaved;
            _documentService.DocumentClosing += DocumentService_DocumentClosing;
            _projectService.ProjectClosed += OnProjectClosed;
        }

        /// <summary>
        /// Validates the project and name, writes a new test-case workflow, registers it with the
        /// test manager and returns its metadata; every failure, exceptions included, comes back as
        /// an unsuccessful Message rather than being thrown.
        /// </summary>
        public async Task<Message<TestCaseData>> CreateTestCase(string testCaseName, ICollection<InputVariable> inputVariables)
        {
            _analyticsProvider.TrackAction("SolmanCreateTestCase");

            // Assigned inside the dispatcher lambda below and read once InvokeAsync has completed.
            var testManagerUrl = string.Empty;

            await _applicationWindowStateService.BringMainWindowToFront();

            try
            {
                // With no project open, the user picks or creates one in a dialog; cancelling that
                // dialog ends the request with an OperationCanceledException.
                if (_projectService.CurrentProject == null)
                {
                    if (!await OpenOrCreateProject())
                    {
                        return new Message<TestCaseData> { IsSuccessful = false, Exception = new OperationCanceledException() };
                    }
                }

                _dispatcherService.Invoke(() => {
                    _ribbonManagementService.HideDashboard();
                }, true);

                // Checked after the dialog, because the open project can still be something other
                // than a workflow project.
                if (!(_projectService.CurrentProject is IWorkflowProjectModel project))
                {
                    return new Message<TestCaseData> { IsSuccessful = false, Exception = new Exception(strings.Error_NoProjectOpened) };
                }

                if (project.OutputType != OutputType.Tests)
                {
                    return new Message<TestCaseData> { IsSuccessful = false, Exception = new NotSupportedException(strings.Solman_OnlyTestAutomationProjects) };
                }

                if (!_applicationStateService.CanEditProject())
                {
                    return new Message<TestCaseData> { IsSuccessful = false, Exception = new Exception(Workflow.Shared.LocalizationResources.ExceptionMessages.CannotEditProject) };
                }

                // For a name "Login" and a project directory C:\P this gives C:\P\Login.xaml; a
                // name such as "..\Other" resolves outside C:\P and is rejected by
                // IsInsideDirectory.
                var testCasePath = _fileSystem.Path.Combine(project.Directory, $"{testCaseName}.xaml");

                if (!IsInsideDirectory(testCasePath, project.Directory))
                {
                    return new Message<TestCaseData> { IsSuccessful = false, Exception = new ArgumentException(strings.Solman_CreateTestCaseFailed, nameof(testCaseName)) };
                }

                if (_fileSystem.File.Exists(testCasePath))
                {
                    return new Message<TestCaseData> { IsSuccessful = false, Exception = new ArgumentException(App.Desktop.LocalizationResources.strings.FileAlreadyExistsError, nameof(testCaseName)) };
                }

                // Fetching the test manager URL happens before any file is written, so a missing
                // URL leaves the project untouched.
                await _dispatcherService.InvokeAsync(
                    async () =>
                    {
                        var path = await _testManagerService.GetTestManagerPath();
                        testManagerUrl = path;
                    });

                if (string.IsNullOrEmpty(testManagerUrl))
                {
                    return new Message<TestCaseData> { IsSuccessful = false, Exception = new Exception(strings.Solman_TestManagerUrlIsMandatory) };
                }

                // Returns Guid.Empty when writing the workflow, adding it to the project or saving
                // the project fails.
                var testCaseId = await CreateTestCaseWorkflow(project, testCaseName, inputVariables);

                if (testCaseId != Guid.Empty)
                {
                    // This path does not call ConnectSolman, so the new test case is not tracked
                    // for save notifications.
                    await RefreshProjectUI();

                    await _dispatcherService.InvokeAsync(() =>
                    {
                        _testManagerService.CreateTestIssueUnattended(testCaseId, testCaseName, default);
                    });

                    return await BuildSuccessfulMessage(testCaseName, testCaseId, project.FilePath, project.InternalProject.Name);
                }

                return new Message<TestCaseData> { IsSuccessful = false, Exception = new Exception(strings.Solman_CreateTestCaseFailed) };
            }
            catch (Exception e)
            {
                e.Trace();
                return new Message<TestCaseData> { IsSuccessful = false, Exception = e };
            }
        }

        /// <summary>
        /// Opens the project at projectPath, finds the test case by id and opens it, then either
        /// makes it read-only or writes the input variables into it, and finally connects it so
        /// later saves are reported.
        /// </summary>
        public async Task<Message<TestCaseData>> OpenTestCase(Message message, string projectPath, Guid testCaseId, ICollection<InputVariable> inputVariables, bool readOnly)
        {
            _analyticsProvider.TrackAction("SolmanOpenTestCase", $"readonly={readOnly}");

            await _applicationWindowStateService.BringMainWindowToFront();

            // Stored before any check below, so even a failed open replaces the callback used by
            // the handlers.
            _studioServiceCallback = message?.GetCallback<IStudioServiceCallback>();

            await _dispatcherService.InvokeAsync(async () => await _openCloseCommandsService.OpenPath(projectPath));

            _dispatcherService.Invoke(() => {
                _ribbonManagementService.HideDashboard();
            }, true);

            var project = _projectService.CurrentProject as IWorkflowProjectModel;
            // Detached first so the handler is attached at most once across repeated opens;
            // removing a handler that is not attached does nothing.
            _documentService.DocumentOpened -= DocumentService_DocumentOpened;
            // Both paths are made absolute before comparing, so a relative projectPath still
            // matches; if OpenPath did not leave that project open, the request fails with
            // Solman_OpenProjectFailed.
            if (project != null && UiPath.Project.PathExtensions.IsPathEqual(_fileSystem.Path.GetFullPath(project.FilePath), _fileSystem.Path.GetFullPath(projectPath)))
            {
                var testCase = project.GetAllFileInfo<TestCaseFileInfo>().FirstOrDefault(x => x.TestCaseId == testCaseId);

                if (testCase != null)
                {
                    var testCasePath = _fileSystem.Path.Combine(project.Directory, testCase.FileName);
                    var document = await _documentService.OpenAsync(new OpenInformation { Path = testCasePath });

                    if (!(document is IWorkflowDocument doc))
                    {
                        return new Message<TestCaseData> { IsSuccessful = false, Exception = new Exception(strings.Solman_CannotOpenTestCase) };
                    }

                    if (readOnly)
                    {
                        // The opened handler makes the document read-only again if the same test
                        // case is reopened later in this connection.
                        _documentService.DocumentOpened += DocumentService_DocumentOpened;
                        SetDocumentReadOnly(doc);
                    }
                    else if (inputVariables?.Count > 0)
                    {
                        // The dirty state is read before the variables are added, so the save
                        // below runs only when the document had no unsaved edits of its own.
                        var isDocumentDirty = doc.IsDirty;
                        // Only the first registered workflow management service is used; with
                        // none, no variables are added, but a clean document is still saved.
                        var workflowService = _projectService.EnumerateRegisteredServices<IWorkflowManagementService>().FirstOrDefault();

                        _dispatcherService.Invoke(() =>
                        {
                            // Each input becomes a string variable whose expression is the value
                            // in quotes, so a value abc gives the expression text "abc".
                            workflowService?.AddOrUpdateVariables(doc.WorkflowId, inputVariables.Select(v => new Workflow.VariableModel
                            {
                                Name = v.Name,
                                ExpressionType = typeof(string),
                                ExpressionText = $"\"{v.Value}\""
                            }));
                        }, true);

                        if (!isDocumentDirty)
                        {
                            // This save runs before ConnectSolman, so when no earlier connection
                            // is active the save handlers ignore it.
                            await _dispatcherService.InvokeAsync(async () => await _documentService.SaveAsync(doc));
                        }
                    }

                    ConnectSolman(projectPath, project.InternalProject.Name, testCaseId, testCase.FileName, readOnly);

                    // The name is the stored file name without its extension, and
                    // BuildSuccessfulMessage adds ".xaml" back to find the arguments.
                    return await BuildSuccessfulMessage(GetTestCaseNameFromFile(testCase.FileName), testCase.TestCaseId, project.FilePath, project.InternalProject.Name);
                }

                return new Message<TestCaseData> { IsSuccessful = false, Exception = new Exception(string.Format(strings.Solman_TestCaseNotInProject, testCaseId)) };
            }

            return new Message<TestCaseData> { IsSuccessful = false, Exception = new Exception(strings.Solman_OpenProjectFailed) };
        }

        /// <summary>
        /// Ends the connection: closes the connected test case's editor, makes sure the caller has
        /// received an update, and optionally shows a dialog until the disconnection completes.
        /// </summary>
        public async Task ReturnToSolman(bool waitForDisconnection)
        {
            _analyticsProvider.TrackAction("ReturnToSolman");

            // Also returns at once after any update has been sent, because sending clears
            // SolmanIsConnected.
            if (!SolmanIsConnected)
            {
                return;
            }

            try
            {
                _returningToSolman = true;
                _solmanNotifiedOfSave = false;

                // The file name is looked up again by test case id, so a file renamed during the
                // connection is still found.
                var connectedTestCaseInfo = (_projectService.CurrentProject as IWorkflowProjectModel)
                    ?.GetAllFileInfo<TestCaseFileInfo>().FirstOrDefault(x => x.TestCaseId == _connectedTestCase.TestCaseId);

                _connectedTestCase.TestCaseFileName = connectedTestCaseInfo.FileName;

                // The file name is relative to the project, so it is joined with the directory of
                // the project file.
                var connectedTestCaseFullPath = _fileSystem.Path.Combine(Path.GetDirectoryName(_connectedTestCase.ProjectFullPath), _connectedTestCase.TestCaseFileName);
                var connectedTestCaseDocument = _documentService.Documents.FirstOrDefault(d => d.FilePath.IsPathEqual(connectedTestCaseFullPath));
                // If the user cancels closing the editor, the connection stays as it is; a save
                // made while closing goes through DocumentSaved, which reports SaveAndClose and
                // sets _solmanNotifiedOfSave.
                if (connectedTestCaseDocument != null && !(await _documentService.ResolveEditor(connectedTestCaseDocument)).TryClose())
                {
                    return;
                }

                // No save was reported, so the caller gets the current metadata with DontSave.
                if (_solmanNotifiedOfSave == false)
                {
                    var message = await BuildSuccessfulMessage(GetTestCaseNameFromFile(_connectedTestCase.TestCaseFileName), _connectedTestCase.TestCaseId, _connectedTestCase.ProjectFullPath, _connectedTestCase.ProjectName);
                    await SendTestCaseInfoToSolman(message.Data, UpdateTestCaseResult.DontSave);
                }
                // SolmanIsConnected was already cleared by SendTestCaseInfoToSolman or by an
                // earlier reported save.
                _connectedTestCase = null;
                // OnProjectClosed passes false, so closing a project never shows the waiting
                // dialog.
                if (waitForDisconnection)
                {
                    await WaitForDisconnection();
                }
            }
            catch (Exception e)
            {
                e.Trace();
            }
            finally
            {
                // Runs on every exit, including the early return after a cancelled close, so later
                // saves are reported as Save again.
                _returningToSolman = false;
            }
        }

        /// <summary>
        /// Returns true only when the message box call completed without an exception; succes is
        /// written on the UI thread and read after InvokeAsync completes.
        /// </summary>
        public async Task<bool> ShowError(string errorMessage)
        {
            _analyticsProvider.TrackAction("SolmanShowError");

            bool succes = false;

            await _applicationWindowStateService.BringMainWindowToFront();

            await _dispatcherService.InvokeAsync(() =>
            {
                try
                {
                    _messageBoxService.ShowError(errorMessage, strings.Solman_SAP_Error_Title);
                    succes = true;
                }
                catch (Exception e)
                {
                    e.Trace();
                }
            });

            return succes;
        }

        /// <summary>
        /// Returns true only when the dialog result is true; false or null both count as cancelled.
        /// </summary>
        private async Task<bool> OpenOrCreateProject()
        {
            bool succes = false;

            await _dispatcherService.InvokeAsync(
                () =>
                {
                    var viewmodel = _openOrCreatetTestAutomationProjectFactory();
                    var dialogResult = _windowsFactory.ShowDialog<OpenOrCreateTestAutomationProjectWindow>(viewmodel);
                    succes = dialogResult == true;
                });

            return succes;
        }

        /// <summary>
        /// Builds the metadata sent to the caller; the test case file is taken to be next to the
        /// project file, e.g. C:\P\project.json with "Login" gives C:\P\Login.xaml.
        /// </summary>
        private async Task<Message<TestCaseData>> BuildSuccessfulMessage(string testCaseName, Guid testCaseId, string projectPath, string projectName)
        {
            var testManagerInstanceUrl = string.Empty;

            await _dispatcherService.InvokeAsync(
                async () => {
                    var path = await _testManagerService.GetTestManagerPath();
                    testManagerInstanceUrl = path;
                });

            var directory = _fileSystem.Path.GetDirectoryName(projectPath);
            var testCaseFullPath = _fileSystem.Path.Combine(directory, $"{testCaseName}.xaml");
            // Arguments are loaded only once per connection, on the first call; after that
            // DocumentSaved keeps them current, and with no connection an empty list is sent.
            if (_connectedTestCase != null && _connectedTestCase.Arguments == null)
            {
                // The validity flag is discarded here, but InOut arguments still trigger the
                // warning info bar.
                _connectedTestCase.Arguments = GetAndValidateArguments(testCaseFullPath, out _)?.ToList();
            }
            return new Message<TestCaseData>
            {
                Data = new TestCaseData
                {
                    ProjectPath = projectPath,
                    ProjectName = projectName,
                    TestCaseName = testCaseName,
                    TestCaseId = testCaseId,
                    TestManagerInstanceUrl = testManagerInstanceUrl,
                    TestCaseArguments = _connectedTestCase?.Arguments ?? (ICollection<Argument>)new List<Argument>()
                },
                IsSuccessful = true
            };
        }

        /// <summary>
        /// Returns null when no workflow management service is registered.
        /// </summary>
        private IEnumerable<WorkflowArgumentInfo> GetArguments(string filePath)
        {
            return _projectService.EnumerateRegisteredServices<IWorkflowManagementService>().FirstOrDefault()?.GetWorkflowArguments(filePath);
        }

        /// <summary>
        /// Solman arguments only have In and Out, so InOut arguments are dropped, a warning is
        /// shown and the out flag is set to false; for a In, b Out, c InOut the result is a as In
        /// and b as Out, with the flag false.
        /// </summary>
        private IEnumerable<Argument> GetAndValidateArguments(string filePath, out bool areArgumentsValid)
        {
            areArgumentsValid = true;
            var args = GetArguments(filePath);
            if (args?.Any(a => a.Direction == ArgumentDirection.InOut) == true)
            {
                var document = _documentService.Documents.FirstOrDefault(d => d.FilePath.IsPathEqual(filePath));
                ShowSaveDisabledMessage(document);
                areArgumentsValid = false;
            }
            // Anything that is not In maps to Out, which after the filter above can only be an Out
            // argument.
            return args?.Where(a => a.Direction != ArgumentDirection.InOut)
                ?.Select(a => new Argument
                {
                    Name = a.Name,
                    Value = a.DefaultValue,
                    Description = a.Annotation,
                    Direction = a.Direction == ArgumentDirection.In ? SolmanArgumentDirection.In : SolmanArgumentDirection.Out
                });
        }

        /// <summary>
        /// Builds the workflow from the test case template, writes it into the project directory,
        /// registers it as a test case and saves the project; the id comes from the new file info
        /// and stays Guid.Empty on any exception or when the project cannot be edited.
        /// </summary>
        private async Task<Guid> CreateTestCaseWorkflow(IWorkflowProjectModel project, string testCaseName, ICollection<InputVariable> inputVariables)
        {
            var testCaseId = Guid.Empty;

            try
            {
                // The template is filled with a class-name form of testCaseName, and the same form
                // names the root sequence.
                var activity = ActivityXamlServices.Load(new StringReader(string.Format(WorkflowDocumentTemplates.TestCase, Workflow.StringPathExtensions.ToValidClassName(testCaseName, '_')))) as DynamicActivity;
                var rootSequence = new Sequence { DisplayName = Workflow.StringPathExtensions.ToValidClassName(testCaseName, '_'), };

                if (inputVariables != null)
                {
                    foreach (var inputVariable in inputVariables)
                    {
                        // Each input value becomes the default of a string variable on the root
                        // sequence.
                        rootSequence.Variables.Add(new Variable<string>
                        {
                            Name = inputVariable.Name,
                            Default = inputVariable.Value
                        });
                    }
                }

                // The template's implementation is replaced by the sequence that holds the input
                // variables.
                activity.Implementation = () => rootSequence;

                var testCasePath = _fileSystem.Path.Combine(project.Directory, $"{testCaseName}.xaml");
                var serializer = new WorkflowXamlSerializer(_fileSystem);
                serializer.SaveToFile(testCasePath, activity.CreateActivityBuilderFrom());

                if (project != null)
                {
                    var indirectTestInfo = project;
                    if (_applicationStateService.CanEditProject())
                    {
                        // Test case file infos store paths relative to the project directory.
                        var newTestCaseFileInfo = new TestCaseFileInfo(testCasePath.GetPathRelativeTo(project.Directory));
                        indirectTestInfo.AddFileInfo(newTestCaseFileInfo);

                        await _projectService.SaveAsync(project);

                        // The id is read only after the project save has completed.
                        testCaseId = newTestCaseFileInfo.TestCaseId;
                    }
                }
            }
            catch (Exception e)
            {
                e.Trace();
            }

            return testCaseId;
        }

        /// <summary>
        /// Compares absolute paths case-insensitively, after giving the directory exactly one
        /// trailing separator so that C:\P does not match C:\Projects\a.xaml; C:\P\..\Q\a.xaml
        /// resolves to C:\Q\a.xaml and fails.
        /// </summary>
        private bool IsInsideDirectory(string path, string directory)
        {
            var fullDirectory = _fileSystem.Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = _fileSystem.Path.GetFullPath(path);
            return fullPath.StartsWith(fullDirectory, StringComparison.OrdinalIgnoreCase);
        }

        private async Task RefreshProjectUI()
        {
            // The refresh is started on the UI thread, and this method does not wait for it to
            // finish.
            await _dispatcherService.InvokeAsync(() => { _projectUIService.RefreshAsync(); });
        }

        /// <summary>
        /// Cancels any save of the connected test case while it has InOut arguments, because they
        /// cannot be sent to the caller, and explains why in an info bar.
        /// </summary>
        private void DocumentService_DocumentSaving(object sender, CancellableDocumentEventArgs e)
        {
            if (!SolmanIsConnected)
            {
                return;
            }

            if (IsTheConnectedTestCase(e.Document) && HasInOutArguments(e.Document))
            {
                ShowSaveDisabledMessage(e.Document);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// After a save of the connected test case, refreshes its arguments and file name and sends
        /// them to the caller; arguments are replaced only when valid, so invalid ones leave the
        /// last good list in place.
        /// </summary>
        private async void DocumentService_DocumentSaved(object sender, DocumentEventArgs e)
        {
            if (_studioServiceCallback == null || !SolmanIsConnected)
            {
                return;
            }

            var project = _projectService.CurrentProject as IWorkflowProjectModel;
            if (IsTheConnectedTestCase(e.Document))
            {
                var argumentList = GetAndValidateArguments(e.Document.FilePath, out var areArgumentsValid);
                if (areArgumentsValid)
                {
                    _connectedTestCase.Arguments = argumentList?.ToList();
                }
                // Read from the project's file info, so a renamed test case is reported under its
                // new name.
                _connectedTestCase.TestCaseFileName = project.GetFileInfo(e.Document.FilePath).FileName;

                var largeMessage = await BuildSuccessfulMessage(GetTestCaseNameFromFile(_connectedTestCase.TestCaseFileName), _connectedTestCase.TestCaseId, project.FilePath, project.InternalProject.Name);
                // Set before sending so ReturnToSolman skips its DontSave update once this save
                // has been reported.
                _solmanNotifiedOfSave = true;
                await SendTestCaseInfoToSolman(largeMessage.Data, _returningToSolman ? UpdateTestCaseResult.SaveAndClose : UpdateTestCaseResult.Save);
            }
        }

        /// <summary>
        /// Blocks closing a dirty connected test case with InOut arguments, whose saves
        /// DocumentSaving always cancels; a close already cancelled by another handler is left
        /// alone.
        /// </summary>
        private void DocumentService_DocumentClosing(object sender, CancellableDocumentEventArgs e)
        {
            if (!SolmanIsConnected)
            {
                return;
            }

            if (IsTheConnectedTestCase(e.Document) && HasInOutArguments(e.Document) && !e.Cancel && e.Document.IsDirty)
            {

                _messageBoxService.ShowError(strings.Solman_CantSaveErrorMessage);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Strips only the extension, so "Tests\Login.xaml" becomes "Tests\Login".
        /// </summary>
        private string GetTestCaseNameFromFile(string testCaseFile)
        {
            return _fileSystem.Path.ChangeExtension(testCaseFile, null);
        }

        /// <summary>
        /// Returns a Task to fit the DocumentOpened delegate; it only reapplies read-only mode when
        /// the connection was opened read-only.
        /// </summary>
        private Task DocumentService_DocumentOpened(object sender, DocumentEventArgs e)
        {
            if (_studioServiceCallback == null || !SolmanIsConnected || !_connectedTestCase.IsReadOnly)
            {
                return Task.CompletedTask;
            }

            if (IsTheConnectedTestCase(e.Document))
            {
                SetDocumentReadOnly(e.Document);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Queued on the UI thread; the document becomes permanently read-only and its editor, if
        /// any, shows an info bar.
        /// </summary>
        private void SetDocumentReadOnly(IDocument document)
        {
            _dispatcherService.BeginInvoke(() =>
            {
                document.MakePermanentlyReadOnly();
                _documentService.GetEditor(document)?.ShowInfoBar(new InfoBarMessage(strings.Solman_OpenTestCaseReadOnly, closeButton: true));
                }, true);
        }

        /// <summary>
        /// Arguments are left null so that BuildSuccessfulMessage loads them on its first call for
        /// this connection.
        /// </summary>
        private void ConnectSolman(string projectPath, string projectName, Guid testCaseId, string testCaseFileName, bool isReadOnly)
        {
            _connectedTestCase = new TestCaseInfo
            {
                ProjectFullPath = projectPath,
                ProjectName = projectName,
                TestCaseId = testCaseId,
                TestCaseFileName = testCaseFileName,
                IsReadOnly = isReadOnly
            };
            SolmanIsConnected = true;
        }
        
        /// <summary>
        /// The connected flag is cleared before awaiting the callback, so a save made while the
        /// call is pending is not reported a second time.
        /// </summary>
        private async Task SendTestCaseInfoToSolman(TestCaseData testCaseData, UpdateTestCaseResult updateTestCaseResult)
        {
            SolmanIsConnected = false;
            await _studioServiceCallback.OnTestCaseUpdated(testCaseData, updateTestCaseResult);
        }

        /// <summary>
        /// Shows a modal dialog on the UI thread and completes once that dialog closes.
        /// </summary>
        private async Task WaitForDisconnection()
        {
            await _dispatcherService.InvokeAsync(() =>
            {
                var viewmodel = _waitForSolmanViewModelFactory();
                _windowsFactory.ShowDialog<WaitForSolmanWindow>(viewmodel);
            });
        }

        /// <summary>
        /// Closing any project ends an active connection without the waiting dialog; async void
        /// because event handlers return void.
        /// </summary>
        private async void OnProjectClosed(object sender, EventArgs e)
        {
            await ReturnToSolman(false);
        }

        /// <summary>
        /// Raised through the dispatcher, so subscribers get the event on the UI thread whichever
        /// thread changed the property.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                _dispatcherService.Invoke(() => PropertyChanged(this, new PropertyChangedEventArgs(propertyName)), true);
            }
        }

        /// <summary>
        /// Does nothing when the document has no editor.
        /// </summary>
        private void ShowSaveDisabledMessage(IDocument document)
        {
            _dispatcherService.BeginInvoke(() =>
            {
                _documentService.GetEditor(document)?.ShowInfoBar(new InfoBarMessage(strings.Solman_CantSaveWarningMessage, closeButton: true));
            }, true);
        }

        /// <summary>
        /// Matches by test case id from the project's file info rather than by path, so a renamed
        /// or moved file still counts as the connected test case.
        /// </summary>
        private bool IsTheConnectedTestCase(IDocument document)
        {
            return (_projectService.CurrentProject as IWorkflowProjectModel)?.GetFileInfo(document.FilePath) is TestCaseFileInfo testCaseFileInfo && testCaseFileInfo.TestCaseId == _connectedTestCase.TestCaseId;
        }

        /// <summary>
        /// Reports false when no workflow management service is registered.
        /// </summary>
        private bool HasInOutArguments(IDocument document)
        {
            return _projectService.EnumerateRegisteredServices<IWorkflowManagementService>().FirstOrDefault()?.HasArgumentWithDirection(document.FilePath, ArgumentDirection.InOut) ?? false;
        }
    }
}
