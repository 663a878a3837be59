/*
 * Stops the workflow designer from deleting, cutting, copying, disabling, removing the sequence
 * around or wrapping in Try an item that IsActivityContainer reports as a container when it is the
 * only selected item, and deselects containers from any selection of two or more items. Execute
 * attaches a preview CanExecute handler to the designer and a selection callback to its editing
 * context. Each Execute first detaches the handlers held for the previous designer, and Dispose
 * detaches them as well. _currentDesigner and _editingContext always refer to the designer most
 * recently passed to Execute.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Linq;
using System.Windows.Input;
using UiPath.Shared;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling.Wrappers;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

public sealed class PreventDeleteHiddenSequenceBehavior : IPreventDeleteHiddenSequenceBehavior, IDesignerInitializationBehavior
{
    /// <summary>
    /// Commands that OnCommandPreview disables when the single selected item is a container; any
    /// other command passes through untouched.
    /// </summary>
    private static readonly ICommand[] DisabledCommands =
    {
        ApplicationCommands.Delete,
        DesignerView.CutCommand,
        DesignerView.CopyCommand,
        DesignerCommands.DisableActivityCommand,
        DesignerCommands.RemoveSequenceCommand,
        DesignerCommands.SurroundWithTryCommand
    };

    /// <summary>
    /// Set once in the constructor; when true, Execute attaches nothing, so the behavior stays off
    /// for the life of the instance.
    /// </summary>
    private readonly bool _showHiddenSequences;
    private readonly IDesignerSelection _designerSelection;
    /// <summary>
    /// Guards against re-entry, because Toggle inside OnSelectionChanged changes the selection and
    /// raises the same callback again.
    /// </summary>
    private bool _handlingSelectionChanged;
    private IDesignerOwner _currentDesigner;
    private EditingContext _editingContext;

    public PreventDeleteHiddenSequenceBehavior(IDesignerSelection designerSelection, ISettingsServiceWrapper settingsService, IProfile profile)
    {
        _designerSelection = designerSelection;
        // True only for the develop profile with HideSequences exactly false; a null settings
        // service or null settings gives null, which is not false, so blocking stays on.
        _showHiddenSequences = ProfileKeys.IsDevelop(profile)
                               && settingsService?.GetWorkflowPluginSettings()?.HideSequences == false;
    }

    public void Execute(IDesignerOwner designerOwner, object contextObject)
    {
        if (_showHiddenSequences)
        {
            return;
        }

        // Must run before the fields are replaced, since it uses the old designer and editing
        // context to remove the old handlers.
        Unsubscribe();

        _currentDesigner = designerOwner;
        _editingContext = _currentDesigner?.GetRootModelItem()?.GetEditingContext();

        try
        {
            _currentDesigner?.AddPreviewCanExecuteHandler(OnCommandPreview);
            if (_editingContext != null)
            {
                _designerSelection.Subscribe(_editingContext, OnSelectionChanged);
            }
        }
        catch (Exception e)
        {
            // Failures are traced, not rethrown, so the behavior can end up only partly attached.
            e.Trace();
        }
    }

    private void OnCommandPreview(object sender, CanExecuteRoutedEventArgs e)
    {
        if (!DisabledCommands.Contains(e.Command))
        {
            return;
        }

        var selectedItems = _currentDesigner?.GetSelectedItems().ToArray();
        // With no items or several items the command keeps its normal state; multi-item selections
        // are handled by OnSelectionChanged instead.
        if (selectedItems == null || selectedItems.Length != 1)
        {
            return;
        }

        if (!selectedItems[0].IsActivityContainer())
        {
            return;
        }

        // Marking the query handled keeps the disabled state from being overridden further along
        // the route.
        e.CanExecute = false;
        e.Handled = true;
    }

    private void OnSelectionChanged(Selection selection)
    {
        if (_handlingSelectionChanged)
        {
            return;
        }

        _handlingSelectionChanged = true;
        try
        {
            var selectedItems = selection.SelectedObjects.ToArray();
            // A lone selected container is left selected, because command blocking covers that
            // case.
            if (selectedItems.Length < 2)
            {
                return;
            }

            foreach (var container in selectedItems.Where(x => x.IsActivityContainer()))
            {
                // Example: a container selected with two other activities gives three items, so
                // the container is toggled off and two remain.
                _designerSelection.Toggle(_editingContext, container);
            }
        }
        finally
        {
            _handlingSelectionChanged = false;
        }
    }

    private void Unsubscribe()
    {
        try
        {
            _currentDesigner?.RemovePreviewCanExecuteHandler(OnCommandPreview);
            if (_editingContext != null)
            {
                _designerSelection.Unsubscribe(_editingContext, OnSelectionChanged);
            }
        }
        catch (Exception e)
        {
            e.Trace();
        }
    }

    public void Dispose()
    {
        Unsubscribe();
    }
}
