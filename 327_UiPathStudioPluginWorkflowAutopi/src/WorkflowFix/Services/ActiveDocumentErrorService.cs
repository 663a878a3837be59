/*
 * Narrows the designer and analyzer error feeds to the errors of the document that is currently
 * open, and raises added and removed deltas for them. Designer errors keep only the Error level.
 * Analyzer errors are stored for every file, so switching documents can swap them in without
 * asking the analyzer again. All three sets are guarded by one semaphore. Each notification is
 * raised after that semaphore is released, so handlers can call GetErrors or ErrorsCount without
 * blocking on the lock they would otherwise still be inside. Project unload empties every set.
 */
using System.Diagnostics;
using UiPath.Shared;
using UiPath.Shared.Events;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces.Errors;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Workflow.Shared.Validation.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Services;

internal sealed class ActiveDocumentErrorService : IActiveDocumentErrorService
{
    public event EventHandler<IEnumerable<ErrorSource>>? ErrorsAdded;

    public event EventHandler<IEnumerable<ErrorSource>>? ErrorsRemoved;

    public event EventHandler? ActiveDocumentChanged;

    private readonly IDocumentService _documentService;
    private readonly IDesignersErrorShellEndpoint _designerErrorsService;

    /// <summary>
    /// Analyzer errors for all files that pass the filter in AnalyzerErrorsService_ErrorAdded,
    /// keyed by their File path, so a document change can pick out the new document's errors.
    /// </summary>
    private readonly HashSet<ErrorSource> _allAnalyzerErrors = [];
    /// <summary>
    /// Snapshot of Error-level designer errors for the active document. ReplaceDesignerErrors swaps
    /// in a new instance, so this field is not readonly.
    /// </summary>
    private HashSet<ErrorSource> _activeDesignerErrors = [];
    /// <summary>
    /// The set reported to subscribers: the active designer snapshot plus the analyzer errors whose
    /// File matches the active document.
    /// </summary>
    private readonly HashSet<ErrorSource> _currentErrors = [];
    /// <summary>
    /// A count of one makes this a non-reentrant mutex. Code that already holds it must not call
    /// GetErrors or ErrorsCount.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1, 1);

    public ActiveDocumentErrorService(IErrorsServicesRepository analyzerErrorsService,
        IDocumentService documentService,
        IProjectLoaderService projectLoader,
        IDesignersErrorShellEndpoint errorsService)
    {
        _documentService = documentService;
        _designerErrorsService = errorsService;

        analyzerErrorsService.ErrorAdded += AnalyzerErrorsService_ErrorAdded;
        analyzerErrorsService.ErrorsRemoved += AnalyzerErrorsService_ErrorsRemoved;
        analyzerErrorsService.ErrorsCleared += AnalyzerErrorsService_ErrorsCleared;

        _documentService.ActiveDocumentChanged += DocumentService_ActiveDocumentChanged;

        _designerErrorsService.ErrorsChanged += DesignerErrorsService_ErrorsChanged;

        projectLoader.ProjectUnloaded += ProjectLoader_ProjectUnloaded;
    }

    public IEnumerable<ErrorSource> GetErrors()
    {
        try
        {
            _semaphore.Wait();
            // Returns a copy, so callers can enumerate it after the lock is released while
            // handlers keep changing the set.
            return _currentErrors.ToList();
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public int ErrorsCount
    {
        get
        {
            try
            {
                _semaphore.Wait();
                return _currentErrors.Count;
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }

    private void ProjectLoader_ProjectUnloaded(object? sender, EventArgs e)
    {
        List<ErrorSource> removedErrors;
        List<ErrorSource> removedAnalyzerErrors;
        try
        {
            _semaphore.Wait();
            // The contents are copied before the sets are cleared, so the removed events still
            // have the errors to report.
            removedErrors = [.._activeDesignerErrors];
            removedAnalyzerErrors = [.._allAnalyzerErrors];
            _activeDesignerErrors.Clear();
            _allAnalyzerErrors.Clear();
            _currentErrors.Clear();
        }
        finally
        {
            _semaphore.Release();
        }

        // Designer and analyzer removals are raised as two separate events, and each is skipped
        // when empty.
        InvokeErrorsRemoved(removedErrors);
        InvokeErrorsRemoved(removedAnalyzerErrors);
    }

    private async Task DocumentService_ActiveDocumentChanged(object? sender, ChangeEventArgs<IDocument?> e)
    {
        // Subscribers are told about the switch before either error set has been updated. Designer
        // errors are then swapped before analyzer errors.
        ActiveDocumentChanged.SafeInvoke(this);

        await ChangeDesignerErrors(e);
        await ChangeAnalyzerErrors(e);
    }

    private void DesignerErrorsService_ErrorsChanged(object? sender, ErrorsChangedEventArgs e)
    {
        // Designer reports for any other file are dropped, because designer errors are only
        // tracked for the active document.
        if (e.FilePath != _documentService.ActiveDocument?.FilePath)
        {
            return;
        }

        var fatalErrors = e.Errors.Where(p => p.Level == TraceLevel.Error);

        HashSet<ErrorSource> newErrors;
        HashSet<ErrorSource> removedErrors;
        try
        {
            _semaphore.Wait();
            (newErrors, removedErrors) = ReplaceDesignerErrors(fatalErrors.ToHashSet());
        }
        finally
        {
            _semaphore.Release();
        }

        // Only the difference from the previous snapshot is raised. An identical report raises
        // nothing.
        InvokeErrorsAdded(newErrors);
        InvokeErrorsRemoved(removedErrors);
    }

    private void AnalyzerErrorsService_ErrorsCleared(object? sender, EventArgs e)
    {
        List<ErrorSource> removedErrors;
        try
        {
            _semaphore.Wait();
            removedErrors = [.._allAnalyzerErrors];
            _allAnalyzerErrors.Clear();
            // Only analyzer errors are taken out of the current set. Designer errors stay.
            _currentErrors.RemoveWhere(removedErrors.Contains);
        }
        finally
        {
            _semaphore.Release();
        }

        InvokeErrorsRemoved(removedErrors);
    }

    private async Task AnalyzerErrorsService_ErrorsRemoved(object? sender, ErrorsRemovedEventArgs errorDeletedEventArgs)
    {
        HashSet<ErrorSource> removedErrors;
        try
        {
            await _semaphore.WaitAsync();

            removedErrors = _allAnalyzerErrors
                .Where(p => p.File == errorDeletedEventArgs.FilePath)
                .ToHashSet();
            // Errors for the file are forgotten even when it is not active, so a later switch to
            // it will not bring them back.
            _allAnalyzerErrors.RemoveWhere(p => p.File == errorDeletedEventArgs.FilePath);

            if (errorDeletedEventArgs.FilePath != _documentService.ActiveDocument?.FilePath)
            {
                // Returning inside the try still releases the semaphore through finally, but no
                // removal event is raised for an inactive file.
                return;
            }

            _currentErrors.RemoveWhere(removedErrors.Contains);
        }
        finally
        {
            _semaphore.Release();
        }

        InvokeErrorsRemoved(removedErrors);
    }

    private void AnalyzerErrorsService_ErrorAdded(object? sender, ErrorSource e)
    {
        // Because && binds before ||, an error is kept when its File is not null and it is either
        // a Warning or comes from a C# file. For example, an Error in a .xaml file is skipped,
        // while a Warning in a .xaml file is kept.
        if (e.File is null || e.Level != TraceLevel.Warning && !e.File.HasCSharpExtension())
        {
            return;
        }

        try
        {
            _semaphore.Wait();
            // The error is stored even when its file is not active, so it shows up once that file
            // becomes active.
            _allAnalyzerErrors.Add(e);
            if (!IsFromActiveDocument(e.File))
            {
                return;
            }

            _currentErrors.Add(e);
        }
        finally
        {
            _semaphore.Release();
        }

        InvokeErrorsAdded([e]);
    }

    private async Task ChangeAnalyzerErrors(ChangeEventArgs<IDocument?> e)
    {
        HashSet<ErrorSource> removedErrors;
        HashSet<ErrorSource> addedErrors;
        try
        {
            await _semaphore.WaitAsync();

            // Get the errors in the analyzer
            removedErrors = _allAnalyzerErrors.Where(p => p.File == e.OldValue?.FilePath).ToHashSet();
            addedErrors = _allAnalyzerErrors.Where(p => p.File == e.NewValue?.FilePath).ToHashSet();

            // Removal runs before union, so errors that are on both sides stay in the current set
            // when the old and new paths are the same.
            _currentErrors.RemoveWhere(removedErrors.Contains);
            _currentErrors.UnionWith(addedErrors);
        }
        finally
        {
            _semaphore.Release();
        }

        InvokeErrorsRemoved(removedErrors);
        InvokeErrorsAdded(addedErrors);
    }

    private async Task ChangeDesignerErrors(ChangeEventArgs<IDocument?> e)
    {
        HashSet<ErrorSource> removedErrors;
        try
        {
            await _semaphore.WaitAsync();
            // The previous document's designer errors are reported as removed before the new
            // snapshot is fetched.
            removedErrors = [.._activeDesignerErrors];
            _currentErrors.RemoveWhere(removedErrors.Contains);
            _activeDesignerErrors.Clear();
        }
        finally
        {
            _semaphore.Release();
        }

        InvokeErrorsRemoved(removedErrors);

        if (e.NewValue is null)
        {
            return;
        }

        // Fetched outside the lock because the call is awaited, so a designer ErrorsChanged event
        // may arrive before this assignment; its snapshot is reconciled against this one below.
        var newErrors = (await _designerErrorsService.GetErrorsAsync(e.NewValue.FilePath))?
                        .Where(p => p.Level == TraceLevel.Error).ToHashSet()
                        ?? [];
        // Holds errors that a designer event added in the meantime but that the fetched snapshot
        // does not contain. These are raised as removed.
        HashSet<ErrorSource> staleErrors;
        try
        {
            await _semaphore.WaitAsync();
            (newErrors, staleErrors) = ReplaceDesignerErrors(newErrors);
        }
        finally
        {
            _semaphore.Release();
        }

        InvokeErrorsRemoved(staleErrors);
        InvokeErrorsAdded(newErrors);
    }

    /// <summary>
    /// Takes the errors as the new designer snapshot, diffed against the previous one so only real
    /// changes are raised: old {A,B} and new {B,C} gives added {C} and removed {A}. The caller
    /// holds the semaphore.
    /// </summary>
    private (HashSet<ErrorSource> Added, HashSet<ErrorSource> Removed) ReplaceDesignerErrors(HashSet<ErrorSource> errors)
    {
        var added = errors.Except(_activeDesignerErrors).ToHashSet();
        var removed = _activeDesignerErrors.Except(errors).ToHashSet();
        // The given set is adopted by reference rather than copied, so callers must not change it
        // afterwards.
        _activeDesignerErrors = errors;
        _currentErrors.RemoveWhere(removed.Contains);
        _currentErrors.UnionWith(added);
        return (added, removed);
    }

    private bool IsFromActiveDocument(string? filePath)
    {
        // With no active document this is false even for a null path, so errors without a file
        // never count as active.
        return _documentService.ActiveDocument is not null
               && filePath == _documentService.ActiveDocument.FilePath;
    }

    private void InvokeErrorsRemoved(IEnumerable<ErrorSource> errors)
    {
        // Empty deltas are suppressed, so subscribers only hear about real changes. ToList hands
        // them a snapshot that later changes cannot alter.
        if (errors.Any())
        {
            ErrorsRemoved.SafeInvoke(this, errors.ToList());
        }
    }

    private void InvokeErrorsAdded(IEnumerable<ErrorSource> errors)
    {
        if (errors.Any())
        {
            ErrorsAdded.SafeInvoke(this, errors.ToList());
        }
    }
}
