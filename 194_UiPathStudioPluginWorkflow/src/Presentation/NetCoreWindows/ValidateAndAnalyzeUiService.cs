/*
 * Builds the ribbon's validate and analyze controls and the four task commands behind them.
 * Initialize has to run before ConstructUI, because the button descriptions copy the command
 * properties when they are built and would otherwise hold null. ConstructUI then builds the
 * descriptions, binds enabled state to edit permission and fills the ribbon group. Each command
 * body runs inside one shared ExecuteCommandLock, and each can-execute check consults that lock
 * and the project busy state. The analyze commands run a heavy validation first and call the
 * analyzer proxy only when it succeeds, optionally collecting errors and enabled rules into a
 * results packer for export.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.Features;
using UiPath.Studio.Contracts.Features;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Features.Desktop;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows;
using UiPath.Studio.Plugin.Workflow.Shared.Governance;
using UiPath.Studio.Plugin.Workflow.Project.Publish.Services;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer;
using UiPath.Studio.Shared.Utilities;
using UiPath.Studio.Workflow.Shared.WorkflowAnalyzer;

namespace UiPath.Studio.Plugin.Workflow.Presentation.NetCoreWindows
{
    /// <summary>
    /// Protected fields and virtual UI methods let a subclass change how buttons are built, bound
    /// and placed on the ribbon.
    /// </summary>
    internal class ValidateAndAnalyzeUiService : IValidateAndAnalyzeUiService
    {
        private readonly IAnalyzerResultsPacker _analyzerResultsPacker;
        protected readonly IApplicationCommands _applicationCommands;
        private readonly IBusyService _busyService;
        private readonly ICommandFactory _commandFactory;
        private readonly IDocumentService _documentService;
        private readonly IErrorsService _errorsService;
        /// <summary>
        /// Invoked once per Analyze run; the repository it returns is the one that ErrorAddedRaised
        /// is attached to and later detached from.
        /// </summary>
        private readonly Func<IErrorsServicesRepository> _errorsServicesRepositoryFactory;

        private readonly IFeatureHandlerBuilder _featureHandlerBuilder;
        private readonly IDefaultFeatureHandlerService _featureHandlerRepository;
        private readonly IProjectService _projectService;
        private readonly IProjectValidationService _projectValidationService;
        protected readonly IResourceIconsService _resourceIconsService;
        protected readonly IRibbonManagementService _ribbonService;
        protected readonly IApplicationStateService _stateService;

        private readonly IWorkflowAnalyzerServiceProxy _workflowAnalyzerServiceProxy;
        private readonly IWorkflowGovernanceService _workflowGovernanceService;
        /// <summary>
        /// Wraps every command body, and its CanExecute is part of all four can-execute predicates
        /// below.
        /// </summary>
        private readonly ExecuteCommandLock _validationLock = new();

        /// <summary>
        /// Built in the constructor; UpdateUi asks it whether the analyzer feature is available in
        /// order to choose which controls to show.
        /// </summary>
        protected IFeatureValueHandler _analyzerFeatureHandler; 
        /// <summary>
        /// These descriptions are built once in InitializeValidateAnalyzeButtons and reused by
        /// every UpdateUi call, which shows either the analyze split button with four menu items or
        /// the standalone validate button.
        /// </summary>
        private ButtonWithMenuDescription _analyzeFileButton;

        private BarMenuItemDescription _analyzeProjectMenuItem;
        private ButtonDescription _standaloneValidateButton;
        private BarMenuItemDescription _validateFileMenuItem;
        private BarMenuItemDescription _validateProjectMenuItem;
        private BarMenuItemDescription _settingsMenuItem;

        public ValidateAndAnalyzeUiService(
            IProjectValidationService projectValidationService,
            IAnalyzerResultsPacker analyzerResultsPacker,
            IErrorsService errorsService,
            IDocumentService documentService,
            IProjectService projectService,
            IBusyService busyService,
            IRibbonManagementService ribbonManagementService,
            IResourceIconsService resourceIconsService,
            IDefaultFeatureHandlerService featureHandlerRepository,
            IApplicationCommands applicationCommands,
            IApplicationStateService stateService,
            IWorkflowGovernanceService workflowGovernanceService,
            ICommandFactory commandFactory,
            Func<IErrorsServicesRepository> errorsServicesRepositoryFactory,
            Func<IWorkflowAnalyzerServiceProxy> workflowAnalyzerServiceProxyFactory,
            IFeatureHandlerBuilder featureHandlerBuilder)
        {
            _ribbonService = ribbonManagementService;
            _resourceIconsService = resourceIconsService;
            _featureHandlerRepository = featureHandlerRepository;
            _applicationCommands = applicationCommands;
            _stateService = stateService;
            _workflowGovernanceService = workflowGovernanceService;
            _commandFactory = commandFactory;
            _errorsServicesRepositoryFactory = errorsServicesRepositoryFactory;
            _featureHandlerBuilder = featureHandlerBuilder;
            
            // The proxy is built once, here. Initialize, the analyze paths and the CanAnalyze
            // methods all null-check it.
            _workflowAnalyzerServiceProxy = workflowAnalyzerServiceProxyFactory();
            _analyzerResultsPacker = analyzerResultsPacker;
            _errorsService = errorsService;
            _documentService = documentService;
            _projectService = projectService;
            _busyService = busyService;
            _projectValidationService = projectValidationService;

            // Runs during construction, before any command or button exists; the handler only
            // calls back into UpdateUi when the feature value changes later.
            InitializeFeatureHandlers();
        }

        /// <summary>
        /// A null document service or a null active document makes this false, which disables
        /// document validation.
        /// </summary>
        private bool IsActiveDocumentWorkflowOrCodedWorkflow => _documentService?.ActiveDocument is WorkflowDocument or ICodeDocument;

        /// <summary>
        /// Assigned only in Initialize. Until then they are null, which is why
        /// RaiseCanExecuteChanged uses null-conditional calls.
        /// </summary>
        public TaskCommand AnalyzeAndValidateFileCommand { get; private set; }

        public TaskCommand AnalyzeAndValidateProjectCommand { get; private set; }
        public TaskCommand ValidateCommand { get; private set; }
        public TaskCommand ValidateProjectCommand { get; private set; }

        /// <summary>
        /// The order matters: the bindings and UpdateUi both use the description objects that the
        /// first call creates.
        /// </summary>
        public void ConstructUI()
        {
            InitializeValidateAnalyzeButtons();
            UpdateButtonsBindings();

            UpdateUi();
        }

        public void Initialize()
        {
            // Each command passes its body to the shared lock, so the lock's state decides whether
            // any of the four can start.
            ValidateCommand = _commandFactory.CreateTaskCommand(() => _validationLock.Execute(ValidateDocumentExecute), ValidateDocumentCanExecute)
                .WithAnalytics("ValidateWorkflow");
            ValidateProjectCommand = _commandFactory.CreateTaskCommand(() => _validationLock.Execute(ValidateProjectExecute), ValidateProjectCanExecute)
                .WithAnalytics("ValidateProject");

            AnalyzeAndValidateFileCommand = _commandFactory.CreateTaskCommand(() => _validationLock.Execute(AnalyzeAndValidateFileExecute), CanAnalyzeAndValidateFile)
                .WithAnalytics("AnalyzeFilePressed", null, true);
            AnalyzeAndValidateProjectCommand = _commandFactory.CreateTaskCommand(() => _validationLock.Execute(AnalyzeAndValidateProjectExecute), CanAnalyzeAndValidateProject)
                .WithAnalytics("AnalyzeProjectPressed", null, true);

            // The combined analyze commands depend on both the proxy's commands and the validate
            // commands. A change on either side is therefore forwarded so that the combined
            // command is queried again. With no proxy, the combined predicates treat it as false
            // and the combined commands stay disabled.
            if (_workflowAnalyzerServiceProxy != null)
            {
                _workflowAnalyzerServiceProxy.AnalyzeProjectCommand.CanExecuteChanged +=
                    (_, _) => AnalyzeAndValidateProjectCommand.RaiseCanExecuteChanged();
                _workflowAnalyzerServiceProxy.AnalyzeActiveFileCommand.CanExecuteChanged +=
                    (_, _) => AnalyzeAndValidateFileCommand.RaiseCanExecuteChanged();
            }

            ValidateProjectCommand.CanExecuteChanged +=
                (_, _) => AnalyzeAndValidateProjectCommand.RaiseCanExecuteChanged();
            ValidateCommand.CanExecuteChanged +=
                (_, _) => AnalyzeAndValidateFileCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Calling this before Initialize does nothing, because every command is null-checked. The
        /// forwarding wired in Initialize also makes the combined commands re-query when the
        /// validate commands do.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            ValidateCommand?.RaiseCanExecuteChanged();
            ValidateProjectCommand?.RaiseCanExecuteChanged();
            AnalyzeAndValidateFileCommand?.RaiseCanExecuteChanged();
            AnalyzeAndValidateProjectCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Reads the command properties at call time, so it has to follow Initialize; otherwise
        /// null is passed for every command.
        /// </summary>
        public void RegisterShortcuts(IShortcutService shortcutService)
        {
            shortcutService.RegisterCommand("AnalyzeAndValidateProjectCommand", AnalyzeAndValidateProjectCommand, ShortcutDefinitions.AnalyzeAndValidateProjectCommand);
            shortcutService.RegisterCommand("AnalyzeAndValidateFileCommand", AnalyzeAndValidateFileCommand, ShortcutDefinitions.AnalyzeAndValidateFileCommand);
            shortcutService.RegisterCommand("ValidateCommand", ValidateCommand, ShortcutDefinitions.ValidateCommand);
            shortcutService.RegisterCommand("ValidateProjectCommand", ValidateProjectCommand, ShortcutDefinitions.ValidateProjectCommand);
        }

        /// <summary>
        /// The check notification supplies the title and message used when the analyzer feature is
        /// unavailable. The value-changed callback rebuilds the ribbon group so that it switches
        /// between the analyze menu and the standalone validate button.
        /// </summary>
        private void InitializeFeatureHandlers()
        {
            _analyzerFeatureHandler = _featureHandlerBuilder.Create(FeatureIds.Analyzer)
                .WithCheckNotification(_ => new NotAvailableNotificationSettings(null, null)
                {
                    Message = UiPath.Studio.Features.Desktop.LocalizationResources.strings.Feature_Analyzer_NotAvailable,
                    Title = UiPath.Studio.Features.Desktop.LocalizationResources.strings.Feature_Analyzer_NotAvailable_Title
                }).WithValueChangedCallback(
                    _ =>
                {
                    UpdateUi();
                })
                .Build();
        }

        /// <summary>
        /// Key tips and automation ids are fixed. The standalone button reuses the validate-project
        /// command and key tip D, and UpdateUi only shows it when the analyze menu, which also uses
        /// D, is absent.
        /// </summary>
        protected virtual void InitializeValidateAnalyzeButtons()
        {
            _featureHandlerRepository.TryGetFeatureHandler(FeatureIds.Analyzer);

            _analyzeFileButton = new ButtonWithMenuDescription
            {
                Label = LocalizationResources.strings.CaptionAnalyzeFile,
                IconBrush = _resourceIconsService.GetBrushFromKey("AnalyzeFileIcon"),
                Command = AnalyzeAndValidateFileCommand,
                Tooltip = LocalizationResources.strings.WorkflowPlugin_WorkflowAnalyzeFile_Tooltip,
                KeyTipAccessText = "A",
                AutomationId = "Ribbon_AnalyzePopupButton"
            };

            _analyzeProjectMenuItem = new BarMenuItemDescription
            {
                Label = LocalizationResources.strings.CaptionAnalyzeProject,
                IconBrush = _resourceIconsService.GetBrushFromKey("AnalyzeProjectIcon"),
                Command = AnalyzeAndValidateProjectCommand,
                Tooltip = LocalizationResources.strings.WorkflowPlugin_WorkflowAnalyzeProject_Tooltip,
                KeyTipAccessText = "B",
                AutomationId = "Ribbon_AnalyzeProject",
            };

            _validateFileMenuItem = new BarMenuItemDescription
            {
                Label = LocalizationResources.strings.ValidateWorkflow_Label,
                IconBrush = _resourceIconsService.GetBrushFromKey("ValidateIcon"),
                Command = ValidateCommand,
                Tooltip = LocalizationResources.strings.ValidateWorkflow_Tooltip,
                KeyTipAccessText = "C",
                AutomationId = "Ribbon_ValidateFile"
            };

            _validateProjectMenuItem = new BarMenuItemDescription
            {
                Label = LocalizationResources.strings.ValidateProject_Label,
                IconBrush = _resourceIconsService.GetBrushFromKey("ValidateAllIcon"),
                Command = ValidateProjectCommand,
                Tooltip = LocalizationResources.strings.ValidateProject_Tooltip,
                KeyTipAccessText = "D",
                AutomationId = "Ribbon_ValidateProject"
            };

            // Opens project settings through the shared application command, with the analyzer
            // menu title as the command parameter.
            _settingsMenuItem = new BarMenuItemDescription
            {
                Label = LocalizationResources.strings.WorkflowAnalyzerSettingsLabel,
                IconBrush = _resourceIconsService.GetBrushFromKey("SettingsMenuIcon"),
                Command = _applicationCommands.OpenProjectSettingsCommand,
                CommandParameter = LocalizationResources.strings.WorkflowAnalyzerMenuTitle,
                Tooltip = LocalizationResources.strings.WorkflowAnalyzerSettingsTooltip,
                KeyTipAccessText = "S",
                AutomationId = "Ribbon_WorkflowAnalyzerSettings",
            };

            _standaloneValidateButton = new ButtonDescription
            {
                Label = LocalizationResources.strings.ValidateProject_Label,
                IconBrush = _resourceIconsService.GetBrushFromKey("ValidateIcon"),
                Command = ValidateProjectCommand,
                Tooltip = LocalizationResources.strings.ValidateProject_Tooltip,
                KeyTipAccessText = "D",
                AutomationId = "Ribbon_AnalyzePopupButton"
            };
        }

        /// <summary>
        /// Only the two top-level buttons bind IsEnabled to AllowEditOperations; the menu items
        /// under the analyze button get no such binding.
        /// </summary>
        protected virtual void UpdateButtonsBindings()
        {
            _stateService.BindPropertyTo(s => s.AllowEditOperations, _standaloneValidateButton, vgb => vgb.IsEnabled);
            _stateService.BindPropertyTo(s => s.AllowEditOperations, _analyzeFileButton, vgb => vgb.IsEnabled);
        }

        /// <summary>
        /// Clearing the group first lets repeated calls, from ConstructUI and from each feature
        /// value change, replace the controls instead of adding duplicates. The analyze button has
        /// to be added before AddMenuItems, because the menu items are attached through its Key.
        /// </summary>
        protected virtual void UpdateUi()
        {
            _ribbonService.ClearGroup(KnownUIElements.ValidateGroup);

            if (_analyzerFeatureHandler.CheckAvailable(null, false))
            {
                var items = new[]
                {
                    _analyzeProjectMenuItem,
                    _validateFileMenuItem,
                    _validateProjectMenuItem,
                    _settingsMenuItem
                };
                _ribbonService.AddControl(_analyzeFileButton, KnownUIElements.ValidateGroup);
                _ribbonService.AddMenuItems(items, _analyzeFileButton.Key);
            }
            else
            {
                _ribbonService.AddControl(_standaloneValidateButton, KnownUIElements.ValidateGroup);
            }
        }

        /// <summary>
        /// Wraps one analyzer run with optional result export. When the governance
        /// ExportAnalyzerResults setting is on, it listens for errors added during the run, points
        /// the packer at the project directory and records the proxy's enabled rules, then exports
        /// after the run. A null setting counts as off. OperationCanceledException is swallowed, so
        /// a cancelled run ends without an error. When the setting is on, the finally block
        /// detaches the handler and calls Cleanup.
        /// </summary>
        private async Task Analyze(Func<Task<bool>> func, string resultsFileName)
        {
            // A new repository is taken from the factory for each run, and the same instance is
            // used for the matching unsubscribe in finally.
            IErrorsServicesRepository errorsServicesRepository = _errorsServicesRepositoryFactory();
            try
            {
                if (_workflowGovernanceService.ExportAnalyzerResults?.Value ?? false)
                {
                    errorsServicesRepository.ErrorAdded += ErrorAddedRaised;
                    _analyzerResultsPacker?.SetProjectDirectory(_projectService.CurrentProject.Directory);
                    if (_analyzerResultsPacker is var packer and not null)
                    {
                        var rulesApplied = await _workflowAnalyzerServiceProxy.GetRulesAsync();
                        packer.AddEnabledRules(rulesApplied);
                    }
                }

                // When func yields a null task, for example because the proxy is null and the
                // null-conditional call returns null, a completed task is awaited instead, so the
                // await does not throw.
                await (func.Invoke() ?? Task.CompletedTask);

                if (_workflowGovernanceService.ExportAnalyzerResults?.Value ?? false)
                {
                    // The exported name is the local time formatted as
                    // year-month-day-hour-minute-second, then an underscore, then resultsFileName;
                    // a project run therefore ends in _project_analysis_results.json.
                    _analyzerResultsPacker?.ExportRuleResults(DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + "_" + resultsFileName);
                }
            }
            catch (OperationCanceledException)
            { }
            finally
            {
                if (_workflowGovernanceService.ExportAnalyzerResults?.Value ?? false)
                {
                    errorsServicesRepository.ErrorAdded -= ErrorAddedRaised;
                    _analyzerResultsPacker?.Cleanup(false);
                }
            }
        }

        /// <summary>
        /// Runs a heavy validation of the active document that focuses errors. The analyzer runs
        /// only when that succeeds and the document is not an ICodeDocument, so coded workflows are
        /// validated but never analyzed here.
        /// </summary>
        private async Task AnalyzeAndValidateFileExecute()
        {
            var validationResult = await ValidateDocument(new() { IsHeavyValidation = true, FocusErrors = FocusErrors.Errors });

            if (validationResult.ValidationOperationStatus == ValidationOperationStatus.Success
                && _documentService.ActiveDocument is not ICodeDocument)
            {
                await Analyze(() => _workflowAnalyzerServiceProxy?.AnalyzeDocument(null), "file_analysis_results.json");
            }
        }

        private async Task AnalyzeAndValidateProjectExecute()
        {
            // The same flow for the whole project: validation also refreshes project items, and
            // the returned item list is ignored.
            var (result, _) = await ValidateProject(new() { IsHeavyValidation = true, FocusErrors = FocusErrors.Errors, RefreshProjectItems = true });
            
            if (result.ValidationOperationStatus == ValidationOperationStatus.Success)
            {
                await Analyze(() => _workflowAnalyzerServiceProxy?.AnalyzeProject(ValidationReason.Validate, null, false), "project_analysis_results.json");
            }
        }

        /// <summary>
        /// True only when the lock allows execution, ValidateCommand can run, the proxy's
        /// active-file command can run and the project is not busy. A null proxy or a null
        /// ValidateCommand yields false.
        /// </summary>
        private bool CanAnalyzeAndValidateFile() => _validationLock.CanExecute && (ValidateCommand?.CanExecute() ?? false) 
                                                     && (_workflowAnalyzerServiceProxy?.AnalyzeActiveFileCommand.CanExecute() ?? false) && !IsProjectBusy();

        /// <summary>
        /// The project counterpart of CanAnalyzeAndValidateFile, combining ValidateProjectCommand
        /// with the proxy's AnalyzeProjectCommand.
        /// </summary>
        private bool CanAnalyzeAndValidateProject() => _validationLock.CanExecute && (ValidateProjectCommand?.CanExecute() ?? false) 
                                                        && (_workflowAnalyzerServiceProxy?.AnalyzeProjectCommand.CanExecute() ?? false) && !IsProjectBusy();

        /// <summary>
        /// Attached only for the duration of an exporting Analyze run; it hands each reported error
        /// source to the packer.
        /// </summary>
        private void ErrorAddedRaised(object sender, ErrorSource errorSource)
        {
            _analyzerResultsPacker.AddError(errorSource);
        }

        private bool IsProjectBusy() => _busyService.IsProjectBusy();

        /// <summary>
        /// Callers that pass null get heavy validation with FocusErrors.ErrorsIfInActiveDesigner,
        /// while the analyze path passes FocusErrors.Errors. The errors service is cleared before
        /// every document validation.
        /// </summary>
        private async Task<ValidationOperationResult> ValidateDocument(ValidationSettings validationSettings = null)
        {
            validationSettings ??= new() { IsHeavyValidation = true, FocusErrors = FocusErrors.ErrorsIfInActiveDesigner };

            _errorsService.Clear();

            return await _projectValidationService.ValidateDocumentWithLoadingFormAsync(_documentService.ActiveDocument, validationSettings);
        }

        /// <summary>
        /// Unlike ValidateProjectCanExecute, this does not check for a current project; instead it
        /// requires an active workflow or code document.
        /// </summary>
        private bool ValidateDocumentCanExecute() => _validationLock.CanExecute && IsActiveDocumentWorkflowOrCodedWorkflow && !IsProjectBusy();

        private async Task<ValidationOperationResult> ValidateDocumentExecute() => await ValidateDocument();

        /// <summary>
        /// Unlike ValidateDocument, this does not clear the errors service itself. Its default
        /// settings also refresh project items.
        /// </summary>
        private async Task<(ValidationOperationResult Result, IEnumerable<IProjectItem> ProjectItems)> ValidateProject(ValidationSettings validationSettings = null)
        {
            validationSettings ??= new() { IsHeavyValidation = true, FocusErrors = FocusErrors.ErrorsIfInActiveDesigner, RefreshProjectItems = true };

            return await _projectValidationService.ValidateProjectWithLoadingFormAsync(validationSettings);
        }

        /// <summary>
        /// A null current project disables project validation, and with it the combined project
        /// analyze command.
        /// </summary>
        private bool ValidateProjectCanExecute() => _projectService.CurrentProject != null && _validationLock.CanExecute && !IsProjectBusy();

        private async Task<(ValidationOperationResult Result, IEnumerable<IProjectItem> ProjectItems)> ValidateProjectExecute() => await ValidateProject();
    }
}
