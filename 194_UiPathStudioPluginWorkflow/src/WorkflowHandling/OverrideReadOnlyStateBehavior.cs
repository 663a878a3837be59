/*
 * Lets a mock workflow be edited only where it holds activities and data of the types reported by
 * IEditableActivitiesFilter. The initialization Execute checks whether the file is a mock. If it
 * is, it records the initial read-only state, builds the set of editable model items, and
 * subscribes to selection and read-only changes; until then every other handler does nothing. The
 * selection, drag and delete handlers then switch the context's ReadOnlyState between false and
 * the recorded state. The model-change handler keeps the editable set in step with added and
 * removed items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Activities.Presentation;
using System.Activities.Presentation.Hosting;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.View;
using UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling.Models;
using UiPath.Studio.Plugin.Workflow.Testing.Contracts.Mocking;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

public sealed class OverrideReadOnlyStateBehavior : WorkflowDesigner_DeleteBehavior, IDesignerInitializationBehavior, ICustomDesignerBehavior<ModelChangedEventArgs>, ICustomDesignerBehavior<DragEventArgs>
{
    private readonly IEditableActivitiesFilter _editableFilter;
    private readonly IActivityMockingSyncService _mockingService;
    /// <summary>
    /// This is the state to go back to when the selection isn't editable. It follows outside
    /// changes, but not the ones this class makes.
    /// </summary>
    private bool _initialReadOnly;
    /// <summary>
    /// This is true only while SetReadOnlyState writes the state, so OnReadOnlyStateChanged can
    /// tell this class's own changes apart.
    /// </summary>
    private bool _selectionChangedTrigger;
    private bool _shouldOverride;
    /// <summary>
    /// Holds the model items that may be edited while the override is active.
    /// </summary>
    private HashSet<ModelItem> _forceEditActivityInstances = new();
    /// <summary>
    /// Holds the root designer's activity, which is editable only during a delete menu action.
    /// </summary>
    private ModelItem _temporarilyEditableActivity;

    public OverrideReadOnlyStateBehavior(IEditableActivitiesFilter editableFilter, IActivityMockingSyncService mockingService)
    {
        _editableFilter = editableFilter;
        _mockingService = mockingService;
    }

    public void Execute(IDesignerOwner designerOwner, object contextObject)
    {
        // Once a mock file has been seen, the flag stays set; nothing in this class clears it.
        if (!string.IsNullOrEmpty(designerOwner.FilePath) && _mockingService?.IsMock(designerOwner.FilePath) == true)
        {
            _shouldOverride = true;
        }

        if (!_shouldOverride)
        {
            return;
        }

        if (designerOwner.GetRootModelItem() is ModelItem root)
        {
            var context = root.GetEditingContext();
            // The initial state is read before any subscription, and the editable set is filled
            // before read-only changes are watched.
            _initialReadOnly = context.Items.GetValue<ReadOnlyState>().IsReadOnly;
            Selection.Subscribe(context, OnSelectedActivityChanged);
            CollectEditableActivities(context.Services.GetService<ModelService>());
            context.Items.Subscribe<ReadOnlyState>(OnReadOnlyStateChanged);
        }
    }

    public void Execute(IDesignerOwner designerOwner, ModelChangedEventArgs contextObject)
    {
        if (!_shouldOverride)
        {
            return;
        }

        // An added or changed item that has an ancestor of an editable type joins the set,
        // together with the activities beneath it.
        if (contextObject.ModelChangeInfo.ModelChangeType == ModelChangeType.CollectionItemAdded || contextObject.ModelChangeInfo.ModelChangeType == ModelChangeType.PropertyChanged)
        {
            if (_editableFilter.GetEditableActivities().Any(t => contextObject.ModelChangeInfo.Value.GetParentOfType(t) is not null))
            {
                _forceEditActivityInstances.Add(contextObject.ModelChangeInfo.Value);
                _forceEditActivityInstances.UnionWith(GetChildActivities(contextObject.ModelChangeInfo.Value));
            }
        }
        else if (contextObject.ModelChangeInfo.ModelChangeType == ModelChangeType.CollectionItemRemoved)
        {
            // Only the removal of a tracked item drops it and the activities beneath it.
            if (_forceEditActivityInstances.Contains(contextObject.ModelChangeInfo.Value))
            {
                _forceEditActivityInstances.Remove(contextObject.ModelChangeInfo.Value);
                foreach (var child in GetChildActivities(contextObject.ModelChangeInfo.Value).ToList())
                {
                    _forceEditActivityInstances.Remove(child);
                }
            }
        }
    }

    public override void Execute(IDesignerOwner designerOwner, ActivityDeletedEventArgs contextObject)
    {
        if (!_shouldOverride)
        {
            return;
        }

        // Before the delete menu action, the root designer's activity becomes temporarily
        // editable. After the action, that activity is cleared and the selection is checked again.
        if (contextObject.EventTrigger == DeleteEventTrigger.OnceBeforeDeleteMenuActionExecuted)
        {
            MakeRootDesignerEditable(designerOwner);
        }
        else if (contextObject.EventTrigger == DeleteEventTrigger.OnceAfterDeleteMenuActionExecuted)
        {
            RestoreReadOnlyState(designerOwner);
        }
    }

    public void Execute(IDesignerOwner designerOwner, DragEventArgs contextObject)
    {
        // Drags whose source is not a FrameworkElement with a DependencyObject data context are
        // left alone.
        if (!_shouldOverride || contextObject?.OriginalSource as FrameworkElement is not { DataContext: DependencyObject dependencyObject })
        {
            return;
        }

        var context = designerOwner.GetRootModelItem().GetEditingContext();
        var modelItem = context.Services.GetService<ViewService>().GetModel(dependencyObject);

        if (IsEditable(modelItem))
        {
            SetReadOnlyState(context, false);
        }
        else
        {
            // A drop on a non-editable item is refused: no drop effect, the event marked handled,
            // and the recorded read-only state restored.
            contextObject.Effects = DragDropEffects.None;
            contextObject.Handled = true;
            SetReadOnlyState(context, _initialReadOnly);
        }
    }

    private void CollectEditableActivities(ModelService modelService)
    {
        foreach (var typeFilter in _editableFilter.GetEditableActivities())
        {
            // For each filter type the set takes activities of that type, variables of that type,
            // variables inside such an activity, and root arguments of that type.
            _forceEditActivityInstances.UnionWith(modelService.GetActivities(t => TypeEquals(t, typeFilter)));
            _forceEditActivityInstances.UnionWith(modelService.GetVariables().Where(v => TypeEquals(v.Properties["Type"].ComputedValue as Type, typeFilter)));
            _forceEditActivityInstances.UnionWith(modelService.GetVariables().Where(v => v.GetParentOfType(typeFilter) is not null));
            _forceEditActivityInstances.UnionWith(modelService.Root.GetProperties().Where(a => TypeEquals(a.Properties["Type"].ComputedValue as Type, typeFilter)));
        }

        // ToList copies the set because the loop adds to it. Each collected item then brings in
        // the activities beneath it.
        foreach (var root in _forceEditActivityInstances.ToList())
        {
            _forceEditActivityInstances.UnionWith(modelService.GetActivities(root));
        }

        // The root item is always editable.
        _forceEditActivityInstances.Add(modelService.Root);
    }

    private void OnSelectedActivityChanged(Selection item)
    {
        if (item?.PrimarySelection == null)
        {
            return;
        }

        var context = item.PrimarySelection.GetEditingContext();
        // Selected non-activities such as variables don't block editing. A single non-editable
        // activity restores the recorded state.
        if (item.SelectedObjects.All(o => !o.IsActivity() || IsEditable(o)))
        {
            SetReadOnlyState(context, false);
        }
        else
        {
            SetReadOnlyState(context, _initialReadOnly);
        }
    }

    private bool IsEditable(ModelItem modelItem)
    {
        // An item is editable when it is tracked or when it is the temporary delete target; null
        // is never editable.
        return modelItem is not null && (_forceEditActivityInstances.Contains(modelItem) || ReferenceEquals(modelItem, _temporarilyEditableActivity));
    }

    private void SetReadOnlyState(EditingContext context, bool newReadOnlyState)
    {
        var readOnlyState = context.Items.GetValue<ReadOnlyState>();
        if (readOnlyState.IsReadOnly == newReadOnlyState)
        {
            return;
        }
        readOnlyState.IsReadOnly = newReadOnlyState;
        // The flag is raised only around SetValue, so the change notification it causes is
        // recognised as this class's own.
        _selectionChangedTrigger = true;
        context.Items.SetValue(readOnlyState);
        _selectionChangedTrigger = false;
    }

    private void OnReadOnlyStateChanged(ReadOnlyState item)
    {
        // Outside changes become the new state to restore, while changes made by SetReadOnlyState
        // are ignored.
        if (!_selectionChangedTrigger && _initialReadOnly != item.IsReadOnly)
        {
            _initialReadOnly = item.IsReadOnly;
        }
    }

    private bool TypeEquals(Type left, Type right)
    {
        // Generic filters match by definition: a filter of Foo<> matches Foo<int>, but a filter of
        // Foo<int> does not match Foo<string>.
        return left == right || (left.IsGenericType && left.GetGenericTypeDefinition() == right);
    }

    private IEnumerable<ModelItem> GetChildActivities(ModelItem root)
    {
        return root.GetEditingContext().Services.GetService<ModelService>().GetActivities(root);
    }

    private void MakeRootDesignerEditable(IDesignerOwner designerOwner)
    {
        var rootActivity = GetRootDesigner(designerOwner);
        // Items already in the editable set are not stored here, so RestoreReadOnlyState has
        // nothing to undo for them.
        if (rootActivity is not null && rootActivity.IsActivity() && !_forceEditActivityInstances.Contains(rootActivity))
        {
            _temporarilyEditableActivity = rootActivity;
        }
    }

    private void RestoreReadOnlyState(IDesignerOwner designerOwner)
    {
        if (_temporarilyEditableActivity is not null)
        {
            _temporarilyEditableActivity = null;
            var selection = designerOwner.GetDesignerView()?.Context?.Items?.GetValue<Selection>();
            // Running the selection rule again restores the read-only state that fits what is
            // selected now.
            OnSelectedActivityChanged(selection);
        }
    }

    private static ModelItem GetRootDesigner(IDesignerOwner designerOwner)
    {
        // Returns null when the designer view is missing, or when its root designer is missing or
        // is not a WorkflowViewElement.
        var rootVe = ((IServiceContainer)designerOwner).GetService<DesignerView>()?.RootDesigner as WorkflowViewElement;
        if (rootVe != null)
        {
            return rootVe.ModelItem;
        }
        return null;
    }
}
