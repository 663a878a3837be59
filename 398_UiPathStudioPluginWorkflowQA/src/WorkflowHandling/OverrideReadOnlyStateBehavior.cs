/*
 * Designer behavior that, in workflows the mocking service reports as mocks, lets the user edit
 * chosen items even while the designer is read-only. The initialization Execute decides whether to
 * override, remembers the designer's own read-only state, collects the editable items and
 * subscribes to selection and read-only changes. It must run before the model-change Execute,
 * which does nothing until the override is on. The model-change handler keeps the editable set
 * current as items are added or removed. The selection handler turns ReadOnlyState off while only
 * editable items are selected and restores the remembered value otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Activities.Presentation.Services;
using System.Activities.Presentation;
using System.Activities.Presentation.Hosting;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.QA.WorkflowHandling
{
    public class OverrideReadOnlyStateBehavior : IDesignerInitializationBehavior, 
        ICustomDesignerBehavior<ModelChangedEventArgs>
    {
        private readonly IEditableActivitiesFilter _editableFilter;
        private readonly IActivityMockingSyncService _mockingService;

        /// <summary>
        /// Read-only value the designer would have without this behavior; restored when the
        /// selection includes a non-editable activity.
        /// </summary>
        private bool _initialReadOnly;

        /// <summary>
        /// True only while this behavior writes ReadOnlyState itself, so OnReadOnlyStateChanged
        /// does not take that write as the new baseline.
        /// </summary>
        private bool _selectionChangedTrigger;
        /// <summary>
        /// Model items (activities, variables, arguments and the root) that may be edited while the
        /// designer is read-only.
        /// </summary>
        private HashSet<ModelItem> _forceEditActivityInstances = new HashSet<ModelItem>();
        /// <summary>
        /// Set during initialization for mock files and never cleared in this class, so once set,
        /// every later handler stays active.
        /// </summary>
        private bool _shouldOverride;

        public OverrideReadOnlyStateBehavior(IEditableActivitiesFilter editableFilter, IActivityMockingSyncService mockingService)
        {
            _editableFilter = editableFilter;
            _mockingService = mockingService;
        }

        public void Execute(IDesignerOwner designerOwner, object contextObject)
        {
            if (!string.IsNullOrEmpty(designerOwner.FilePath))
            {
                // With no mocking service the check yields false and the behavior stays off.
                if (_mockingService?.IsMock(designerOwner.FilePath) ?? false)
                {
                    _shouldOverride = true;
                }
            }

            if (!_shouldOverride)
            {
                return;
            }
            
            if (designerOwner.GetRootModelItem() != null)
            {
                var editingContext = designerOwner.GetRootModelItem().GetEditingContext();

                // Captured before subscribing so the first selection change already has a baseline
                // to restore.
                _initialReadOnly = editingContext.Items.GetValue<ReadOnlyState>().IsReadOnly;
                Selection.Subscribe(editingContext, OnSelectedActivityChanged);
                CollectEditableActivities(editingContext.Services.GetService<ModelService>());
                editingContext.Items.Subscribe<ReadOnlyState>(OnReadOnlyStateChanged);
            }
        }

        public void Execute(IDesignerOwner designerOwner, ModelChangedEventArgs e)
        {
            if (!_shouldOverride)
            {
                return;
            }
            
            if (e.ModelChangeInfo.ModelChangeType == ModelChangeType.CollectionItemAdded || e.ModelChangeInfo.ModelChangeType == ModelChangeType.PropertyChanged)
            {
                // An added or changed item counts as editable when it has a parent of one of the
                // editable types. Its descendant activities are added with it, so selecting them
                // also unlocks editing.
                if (_editableFilter.GetEditableActivities().Any(t => e.ModelChangeInfo.Value.GetParentOfType(t) != null))
                {
                    _forceEditActivityInstances.Add(e.ModelChangeInfo.Value);
                    _forceEditActivityInstances.UnionWith(GetChildActivities(e.ModelChangeInfo.Value));
                }
            }
            else if (e.ModelChangeInfo.ModelChangeType == ModelChangeType.CollectionItemRemoved)
            {
                // Descendants are removed only when the removed item itself was tracked; the list
                // is a snapshot of those descendants.
                if (_forceEditActivityInstances.Contains(e.ModelChangeInfo.Value))
                {
                    _forceEditActivityInstances.Remove(e.ModelChangeInfo.Value);
                    foreach (var m in GetChildActivities(e.ModelChangeInfo.Value).ToList())
                    {
                        _forceEditActivityInstances.Remove(m);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the editable set from the whole model. For each editable type it adds matching
        /// activities, variables of that type, variables inside such activities and root arguments
        /// of that type. It then adds the descendants of everything collected, and finally the
        /// root.
        /// </summary>
        private void CollectEditableActivities(ModelService modelService)
        {
            foreach (var typeFilter in _editableFilter.GetEditableActivities())
            {
                _forceEditActivityInstances.UnionWith(modelService.GetActivities(t => TypeEquals(t, typeFilter)));
                _forceEditActivityInstances.UnionWith(modelService.GetVariables().Where(v => TypeEquals(v.Properties["Type"].ComputedValue as Type, typeFilter)));
                _forceEditActivityInstances.UnionWith(modelService.GetVariables().Where(v => v.GetParentOfType(typeFilter) != null));
                _forceEditActivityInstances.UnionWith(modelService.Root.GetProperties().Where(a => TypeEquals(a.Properties["Type"].ComputedValue as Type, typeFilter)));
            }

            // Iterates a copy because UnionWith changes the set, and changing a HashSet while
            // enumerating it throws.
            foreach (var model in _forceEditActivityInstances.ToList())
            {
                _forceEditActivityInstances.UnionWith(modelService.GetActivities(model));
            }

            // Adding the root means a selection of just the root counts as editable.
            _forceEditActivityInstances.Add(modelService.Root);
        }

        private void OnSelectedActivityChanged(Selection item)
        {
            if (item.PrimarySelection == null)
            {
                return;
            }
            
            bool changed = false;
            var editingContext = item.PrimarySelection.GetEditingContext();
            var designerReadOnlyState = editingContext.Items.GetValue<ReadOnlyState>();
            // Non-activity selections never block editing. For example, with a read-only baseline,
            // selecting only a tracked activity sets IsReadOnly to false and marks a change, and
            // selecting an untracked one afterwards restores true.
            if (item.SelectedObjects.All(o => !o.IsActivity() || _forceEditActivityInstances.Contains(o)))
            {
                changed = designerReadOnlyState.IsReadOnly;
                designerReadOnlyState.IsReadOnly = false;
            }
            else if (designerReadOnlyState.IsReadOnly != _initialReadOnly)
            {
                designerReadOnlyState.IsReadOnly = _initialReadOnly;
                changed = true;
            }
            if (changed)
            {
                // The flag brackets SetValue so the read-only subscription sees this write as the
                // behavior's own.
                _selectionChangedTrigger = true;
                editingContext.Items.SetValue(designerReadOnlyState);
                _selectionChangedTrigger = false;
            }
        }

        private void OnReadOnlyStateChanged(ReadOnlyState item)
        {
            // Read-only changes made by anything else become the new baseline that selection
            // changes restore.
            if (!_selectionChangedTrigger && _initialReadOnly != item.IsReadOnly)
            {
                _initialReadOnly = item.IsReadOnly;
            }
        }

        private bool TypeEquals(Type left, Type right)
        {
            // Matches the exact type or, for a constructed generic, its open definition: List<int>
            // matches List<>.
            return left == right || left.IsGenericType && left.GetGenericTypeDefinition() == right;
        }

        /// <summary>
        /// Looks up the ModelService from the item's own editing context, so it works for items
        /// handed in by model-change events.
        /// </summary>
        private IEnumerable<ModelItem> GetChildActivities(ModelItem root)
        {
            return root.GetEditingContext().Services.GetService<ModelService>().GetActivities(root);
        }
    }
}
