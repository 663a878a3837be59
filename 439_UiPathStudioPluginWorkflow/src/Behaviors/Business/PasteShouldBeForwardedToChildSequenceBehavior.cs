/*
 * Sends a paste aimed at an activity designer into the body of the activity under the event's
 * original source. When a parent designer and a model item exist, Initialize adds preview
 * CanExecute and Executed handlers and a PreviewKeyDown handler, and Clear removes them under the
 * same condition. The paste command and a Ctrl+V key press both call DoPasteInActivityBody. An
 * event is marked handled only when that call returns true; otherwise the paste continues on its
 * normal route. Exceptions in each handler are traced and swallowed so they don't leave the event
 * handler.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Input;

using UiPath.Studio.App.Desktop.Behaviors;
using UiPath.Studio.App.Desktop.Extensions;
using UiPath.Studio.Plugin.Workflow.Extensions;

using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Behaviors.Business;

public class PasteShouldBeForwardedToChildSequenceBehavior : BehaviorBase<FrameworkElement>
{
    private ActivityDesigner _activityDesigner;
    /// <summary>
    /// Only HasValidState reads this; the handlers use the model item of the event's original
    /// source instead.
    /// </summary>
    private ModelItem        _modelItem;

    protected override void Initialize()
    {
        base.Initialize();

        if (AssociatedObject.DataContext is WorkflowViewElement { ModelItem: not null } viewElement)
        {
            _activityDesigner = AssociatedObject.GetParent<ActivityDesigner>();
            _modelItem        = viewElement.ModelItem;
        }

        if (HasValidState)
        {
            // Preview handlers see the routed command as it tunnels toward its target, before the
            // descendants' own handlers run.
            CommandManager.AddPreviewCanExecuteHandler(AssociatedObject, OnPreviewCanExecute);
            CommandManager.AddPreviewExecutedHandler(AssociatedObject, OnPreviewExecuted);
            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
        }
    }

    protected override void Clear()
    {
        base.Clear();

        if (!HasValidState) return;

        CommandManager.RemovePreviewCanExecuteHandler(AssociatedObject, OnPreviewCanExecute);
        CommandManager.RemovePreviewExecutedHandler(AssociatedObject, OnPreviewExecuted);
        AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
    }

    private bool HasValidState =>
        _activityDesigner is not null &&
        _modelItem is not null;

    private void OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        try
        {
            if (e.Command == DesignerView.PasteCommand)
            {
                var modelItemFromOriginalEventSource = GetModelItemFromOriginalEventSource(e.OriginalSource);
                if (modelItemFromOriginalEventSource?.DoPasteInActivityBody() == true)
                {
                    e.Handled = true;
                }
            }
        }
        catch (Exception ex)
        {
            ex.Trace();
        }
    }

    private void OnPreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        try
        {
            if (e.Command == DesignerView.PasteCommand)
            {
                var modelItemFromOriginalEventSource = GetModelItemFromOriginalEventSource(e.OriginalSource);
                // CanExecute is set only when the item has a body. Otherwise the event stays
                // unhandled and the normal can-execute logic decides.
                if (modelItemFromOriginalEventSource?.HasBody() == true)
                {
                    e.CanExecute = true;
                    e.Handled    = true;
                }
            }
        }
        catch (Exception ex)
        {
            ex.Trace();
        }
    }

    private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        try
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+V is not caught here.
            if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
            {
                var modelItemFromOriginalEventSource = GetModelItemFromOriginalEventSource(e.OriginalSource);
                if (modelItemFromOriginalEventSource?.DoPasteInActivityBody() == true)
                {
                    e.Handled = true;
                }
            }
        }
        catch (Exception ex)
        {
            ex.Trace();
        }
    }

    private static ModelItem GetModelItemFromOriginalEventSource(object originalSource)
    {
        // Returns null when the source is not a FrameworkElement or its DataContext is not a
        // WorkflowViewElement; the callers' ?. then skip the paste.
        return (originalSource as FrameworkElement)?.DataContext is WorkflowViewElement viewElement ? viewElement.ModelItem : null;
    }
}
