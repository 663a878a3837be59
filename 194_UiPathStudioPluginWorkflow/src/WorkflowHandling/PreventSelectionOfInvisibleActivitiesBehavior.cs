/*
 * Deselects activities whose ActivityDesigner view is not visible whenever the selection changes
 * while the designer view itself is visible. Execute builds one callback that closes over the
 * designer owner, stores it, and subscribes it to the editing context's selection. Dispose
 * unsubscribes that same stored delegate once.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

internal sealed class PreventSelectionOfInvisibleActivitiesBehavior : IDesignerInitializationBehavior
{
    private EditingContext _editingContext;
    private bool _isHandlingSelectionChanged;
    /// <summary>
    /// Kept so that Dispose can pass Unsubscribe the same delegate instance that was subscribed; a
    /// newly built lambda would not match it.
    /// </summary>
    private SubscribeContextCallback<Selection> _selectionChangedHandler;
    private bool _isDisposed;

    public void Execute(IDesignerOwner designerOwner, object contextObject)
    {
        _editingContext = designerOwner.GetRootModelItem()?.GetEditingContext();

        if (_editingContext != null)
        {
            _selectionChangedHandler = OnSelectionChanged(designerOwner);
            Selection.Subscribe(_editingContext, _selectionChangedHandler);
        }
    }

    private SubscribeContextCallback<Selection> OnSelectionChanged(IDesignerOwner designerOwner)
    {
        return item =>
        {
            // Re-entry from Toggle, an empty notification, or a hidden designer view leaves the
            // selection as it is.
            if (_isHandlingSelectionChanged || item == null || !((UIElement)designerOwner.GetDesignerView()).IsVisible)
            {
                return;
            }

            _isHandlingSelectionChanged = true;
            try
            {
                foreach (ModelItem modelItem in item.SelectedObjects)
                {
                    // Items whose View is not an ActivityDesigner stay selected whether or not
                    // they are shown.
                    if (modelItem.View is ActivityDesigner activityDesigner && !((UIElement)activityDesigner).IsVisible)
                    {
                        Selection.Toggle(_editingContext, modelItem);
                    }
                }
            }
            finally
            {
                _isHandlingSelectionChanged = false;
            }
        };
    }

    public void Dispose()
    {
        // Repeated Dispose calls do nothing; _isDisposed is set even when unsubscribing throws.
        if (_isDisposed)
        {
            return;
        }

        try
        {
            if (_selectionChangedHandler != null)
            {
                Selection.Unsubscribe(_editingContext, _selectionChangedHandler);
            }

            _editingContext = default;
        }
        catch (Exception e)
        {
            e.Trace();
        }

        _isDisposed = true;
    }
}
