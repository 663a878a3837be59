using System.Activities.Presentation.Services;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Debugger.HotReload.Models;

/// <summary>
/// The designer edits made while a run is paused, collected until both the designer's validation
/// (HasErrors) and the undo buffer (UndoCount) have reported on them; then the job is ready to be
/// applied to the paused run, or undone.
/// </summary>
internal sealed class ModelChangedJob
{
    private readonly List<ModelChangeInfo> _changes = new List<ModelChangeInfo>();
    private bool _hasErrors;
    private bool _isValidated;

    public ModelChangedJob(IRefactoringsService refactoringsService)
    {
        RefactoringsService = refactoringsService;
    }

    public IRefactoringsService RefactoringsService { get; }

    public IReadOnlyList<ModelChangeInfo> Changes => _changes;

    /// <summary>
    /// Setting it records that validation has reported on the edits.
    /// </summary>
    public bool HasErrors
    {
        get => _hasErrors;
        set
        {
            _hasErrors = value;
            _isValidated = true;
        }
    }

    /// <summary>
    /// The undo entries that the edits made; undoing as many rolls the whole job back.
    /// </summary>
    public int UndoCount { get; set; }

    public bool IsReady => _isValidated && UndoCount > 0;

    public bool CanApply => IsReady && !HasErrors;

    public void AddModelChangedEvent(ModelChangeInfo modelChangeInfo)
    {
        if (modelChangeInfo != null)
        {
            _changes.Add(modelChangeInfo);
        }
    }
}
