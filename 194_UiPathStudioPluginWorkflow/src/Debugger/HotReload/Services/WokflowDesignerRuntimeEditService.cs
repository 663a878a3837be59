/*
 * Tracks designer edits made while execution is paused and decides whether each one can be kept.
 * Model change events are gathered into one pending job. Undo-buffer changes add to the job's undo
 * count, and validation results set its error flag. After each of those two events, a ready job is
 * handed to the assignment expression processor. If the job then cannot apply, the user chooses
 * between stopping execution and undoing the edit. Initialize must run once before any of this,
 * because it resolves the designer services and subscribes the three handlers.
 */
using System;
using System.Activities.Presentation.Services;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Debugger.Execution.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.HotReload.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.WorkflowProcessor;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Validation;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Wrappers;

namespace UiPath.Studio.Plugin.Workflow.Debugger.HotReload.Services;

internal sealed class WokflowDesignerRuntimeEditService : IWokflowDesignerRuntimeEditService
{
    /// <summary>
    /// Pending job for the current edit, or null when none is pending; ModelService_ModelChanged
    /// creates it and ProcessCurrentJobAsync takes and clears it.
    /// </summary>
    private ModelChangedJob _currentJob;
    /// <summary>
    /// These stay null until Initialize resolves them from the designer, and every handler and
    /// UndoAsync depends on them.
    /// </summary>
    private IWorkflowDesigner _designer;
    private IUndoEngine _undoEngine;
    private IModelService _modelService;
    private IDesignerEventsSubscriber _designerEventsSubscriber;
    private IWorkflowDesignerValidationService _validationService;
    
    private readonly IAssignmentExpressionProcessor _expressionProcessor;
    private readonly IDesignerExecutionService _designerExecutionService;
    private readonly IRefactoringsService _refactoringsService;
    private readonly ISimpleMessageBoxService _messageBoxService;
    private readonly ITelemetryProvider _telemetryProvider;

    public WokflowDesignerRuntimeEditService(
        string workflowPath, 
        Func<string, IAssignmentExpressionProcessor> assignmentExpressionProcessorFactory,
        IDesignerExecutionService designerExecutionService,
        IRefactoringsService refactoringsService,
        ISimpleMessageBoxService messageBoxService,
        ITelemetryProvider telemetryProvider)
    {
        _designerExecutionService = designerExecutionService;
        _refactoringsService = refactoringsService;
        _messageBoxService = messageBoxService;
        // The processor is built once from the constructor's workflow path, so an instance serves
        // that one workflow.
        _expressionProcessor = assignmentExpressionProcessorFactory.Invoke(workflowPath);
        _telemetryProvider = telemetryProvider;
    }

    public delegate IWokflowDesignerRuntimeEditService Factory(string workflowPath);

    public void Initialize(IWorkflowDesigner designer)
    {
        // A second call would add every handler again and fire each twice, so it throws instead;
        // this also rules out switching designers.
        if (this._designer != null)
        {
            throw new InvalidOperationException("WokflowDesignerRuntimeEditService object already initialized");
        }

        this._designer = designer;

        // Services are resolved before SubscribeEventHandlers, which dereferences all three.
        this._undoEngine = designer.GetService<IUndoEngine>();
        this._modelService = designer.GetService<IModelService>();
        this._designerEventsSubscriber = designer.GetService<IDesignerEventsSubscriber>();
        this._validationService = designer.GetService<IWorkflowDesignerValidationService>();

        SubscribeEventHandlers();
    }

    /// <summary>
    /// Used by UndoAsync around its own Undo calls, so any events those calls raise do not start or
    /// count toward a new job.
    /// </summary>
    private void UnsubscribeEventHandlers()
    {
        this._undoEngine.UndoRedoBufferChanged -= UndoEngine_UndoRedoBufferChanged;
        this._modelService.ModelChanged -= ModelService_ModelChanged;
        this._designerEventsSubscriber.ValidationCompleted -= HandleValidationCompleted;
    }

    private void SubscribeEventHandlers()
    {
        this._undoEngine.UndoRedoBufferChanged += UndoEngine_UndoRedoBufferChanged;
        this._modelService.ModelChanged += ModelService_ModelChanged;
        this._designerEventsSubscriber.ValidationCompleted += HandleValidationCompleted;
    }

    private async void ProcessValidationResult(bool hasErrors)
    {
        // Validation is ignored when no edit is pending or the job is already ready.
        if (_currentJob == null || _currentJob.IsReady)
        {
            return;
        }

        _currentJob.HasErrors = hasErrors;
        await ProcessCurrentJobAsync();
    }

    private async void UndoEngine_UndoRedoBufferChanged(object sender, EventArgs e)
    {
        if (_currentJob == null)
        {
            return;
        }

        // Each buffer change during a pending edit adds one undo step; an edit that recorded two
        // steps leaves UndoCount at 2, so UndoAsync calls Undo twice.
        _currentJob.UndoCount++;
        await ProcessCurrentJobAsync();
    }

    private async Task ProcessCurrentJobAsync()
    {
        // A missing or not-yet-ready job waits for the next buffer or validation event.
        if (!(_currentJob?.IsReady == true))
        {
            return;
        }

        // The field is cleared before awaiting, so events during processing start a fresh job and
        // this job is not processed twice.
        var job = _currentJob;
        _currentJob = null;

        // The processor's result replaces the flag set from validation; a false result marks the
        // job as having errors.
        job.HasErrors = !await _expressionProcessor.ProcessJob(job);

        if (!job.CanApply)
        {
            await UndoAsync(job.UndoCount);
        }
    }

    private async void ModelService_ModelChanged(object sender, ModelChangedEventArgs modelChangedArgs)
    {
        // Edits made while running or stopped are not collected.
        if (_designerExecutionService.State != ExecutionState.Paused)
        {
            return;
        }

        // The first change of an edit creates the job, and later changes join it until it is
        // processed.
        _currentJob ??= new ModelChangedJob(_refactoringsService);
        _currentJob.AddModelChangedEvent(modelChangedArgs.ModelChangeInfo);
    }

    private async Task UndoAsync(int undoCount)
    {
        // Yes stops execution and leaves the edit in place. Any other result, false or null,
        // undoes the edit.
        if (await ConfirmStopAsync() == true)
        {
            await _designerExecutionService.StopAsync();
            _telemetryProvider.FireEvent("EditDuringDebug", ("IsValidChange", false), ("IsAccepted", true));
            return;
        }

        _telemetryProvider.FireEvent("EditDuringDebug", ("IsValidChange", false), ("IsAccepted", false));
        UnsubscribeEventHandlers();

        // Undoes exactly the counted steps; a count of zero changes nothing.
        for (int i = 0; i < undoCount; i++)
        {
            _undoEngine.Undo();
        }

        // Handlers come back so later edits are tracked again.
        SubscribeEventHandlers();
    }

    private Task<bool?> ConfirmStopAsync()
    {
        return _messageBoxService.ShowAsync(
            LocalizationResources.strings.WorkflowDesigner_ConfirmStopOnEdit,
            caption: LocalizationResources.strings.WorkflowDesigner_ConfirmStopOnEdit_Title,
            icon: MessageBoxImage.Question,
            buttons: MessageBoxButton.YesNo);
    }

    private void HandleValidationCompleted(object sender, EventArgs e)
    {
        if (_currentJob == null)
        {
            return;
        }

        // The designer's validation service is queried only while a job is pending.
        var hasErrors = _validationService.HasValidationErrors();
        ProcessValidationResult(hasErrors);
    }
}
