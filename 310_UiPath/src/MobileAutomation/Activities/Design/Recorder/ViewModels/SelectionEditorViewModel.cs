/*
 * Keeps one TargetControl and TargetViewModel pair for each element of the current selection. The
 * target comes first and starts expanded, followed by anchors numbered from 1. SelectionUpdated
 * drives the state: runtime-updated custom data rebuilds the pairs, an empty context clears them
 * and nulls TargetDescriptor, and any other update is forwarded to each view model. Expanding one
 * control collapses the rest and marks its descriptor selected. A Deleted event removes an anchor
 * pair, or every pair when the target is deleted. TargetControls and _targetViewModels are always
 * added to and removed from together, with handlers detached first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using UiPath.MobileAutomation.Activities.Design.Contracts;
using UiPath.MobileAutomation.Activities.Design.Recorder.Controls;
using UiPath.MobileAutomation.Activities.Design.Services;
using UiPath.MobileAutomation.Contracts;
using UiPath.MobileAutomation.Contracts.Target;
using UiPath.Shared.Activities.Design.ViewModels;
using UiPath.Shared.Recorder.Design.Contracts;
using UiPath.Shared.Recorder.Design.Controls.Contracts;
using UiPath.Shared.Recorder.Design.Services.Contracts;
using UiPath.Shared.Recorder.Design.ViewModels.Contracts;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using UiPath.Shared.Recorder.Enums;
using UiPath.Shared.Recorder.Extensions;
using UiPath.Shared.Recorder.Main.Contracts;
using UiPath.Shared.Services;
using UiPath.MobileAutomation.Activities.Design.ViewModels;
using UiPath.MobileAutomation.Activities.Design.ViewModels.Element;
using UiPath.MobileAutomation.Activities.Design.Recorder.ViewModels.Contracts;

namespace UiPath.MobileAutomation.Activities.Design.Recorder.ViewModels
{
    internal class SelectionEditorViewModel : BaseViewModel, IBaseTargetEditorViewModel
    {
        /// <summary>
        /// Parallel to _targetViewModels and kept in the same order; both are filled in
        /// AddTargetControl and emptied in ClearTargetControls or ElementDeleted.
        /// </summary>
        public ObservableCollection<TargetControl> TargetControls { get; } = new ObservableCollection<TargetControl>();

        private readonly ISelectionInteraction _selectionInteraction;
        private readonly ISelectionActions _selectionActions;
        private readonly IMobileDescriptorProvider _descriptorProvider;
        private ITargetDescriptorElement _targetDescriptor;

        private TargetViewModel _targetViewModel;
        private SelectionActivityType _selectionActivityType;
        private bool _isRegionSelectionEnabled;
        private bool _enableAutoApplyChanges;

        /// <summary>
        /// The element to re-expand after a rebuild. SelectElement sets it, and the first rebuild
        /// seeds it with the target. It is matched with == against the descriptors of the newly
        /// created view models.
        /// </summary>
        private ITargetDescriptorElement _lastSelectedElement;
        private readonly System.Collections.Generic.List<TargetViewModel> _targetViewModels = new System.Collections.Generic.List<TargetViewModel>();

        public SelectionEditorViewModel(ISelectionInteraction selectionInteraction, ISelectionActions selectionActions,
                IMobileDescriptorProvider descriptorProvider)
        {
            _selectionInteraction = selectionInteraction;
            _selectionActions = selectionActions;

            _descriptorProvider = descriptorProvider;
        }

        public ITargetDescriptorElement TargetDescriptor
        {
            get => _targetDescriptor;
            set
            {
                // SetIfChanged returns true only when the value actually differs, so the window is
                // shown or hidden only on a real change.
                if (SetIfChanged(ref _targetDescriptor, value))
                {
                    // Outside StudioX, show the window only while a target descriptor is set
                    if (!StudioService.IsStudioX)
                    {
                        if (_targetDescriptor == null)
                        {
                            Window?.Hide();
                        }
                        else
                        {
                            Window?.Show();
                        }
                    }
                }
            }
        }

        public ISelectionControl Control { get; set; }

        public bool IsRegionSelectionEnabled
        {
            get => _isRegionSelectionEnabled;
            set
            {
                if (SetIfChanged(ref _isRegionSelectionEnabled, value))
                {
                    if (_isRegionSelectionEnabled)
                    {
                        // Only enabling switches the interaction to Region mode; setting false
                        // leaves SelectionMode unchanged.
                        _selectionInteraction.SelectionMode = SelectionMode.Region;
                    }
                }
            }
        }

        public bool EnableAutoApplyChanges
        {
            get => _enableAutoApplyChanges;
            set
            {
                if (SetIfChanged(ref _enableAutoApplyChanges, value))
                {
                    // Pushes the flag to every existing view model; pairs created later copy it in
                    // AddTargetControl.
                    foreach (var targetViewModel in _targetViewModels)
                    {
                        targetViewModel.EnableAutoApplyChanges = _enableAutoApplyChanges;
                    }
                }
            }
        }

        public TargetViewModel TargetViewModel
        {
            get => _targetViewModel;
            set => SetIfChanged(ref _targetViewModel, value);
        }

        public IWindow Window { get; set; }

        public void SelectionUpdated(ISelectionContext context, ISelectionCustomData customData)
        {
            // Rebuilding happens first, so the forwarding below reaches the new view models rather
            // than the discarded ones.
            if (customData is SelectionChangesCustomData selectionChangesCustomData && selectionChangesCustomData.IsRuntimeUpdated)
            {
                RecreateControls(context);
            }

            if (context.Elements.Count == 0)
            {
                ClearTargetControls();
                // Clearing the descriptor also hides the window outside StudioX, through the
                // TargetDescriptor setter.
                TargetDescriptor = null;
            }
            else
            {
                foreach (var targetViewModel in _targetViewModels)
                {
                    targetViewModel.SelectionUpdated(context, customData);
                }
            }
        }

        /// <summary>
        /// Does nothing if no view model holds this descriptor or its control is missing;
        /// _lastSelectedElement changes only when a control is expanded.
        /// </summary>
        public void SelectElement(ITargetDescriptorElement element)
        {
            var targetViewModel = _targetViewModels.FirstOrDefault(vm => vm.TargetDescriptor == element);
            if (targetViewModel != null)
            {
                var helperControl = TargetControls.FirstOrDefault(tc => tc.ViewModel.TargetViewModel == targetViewModel);
                if (helperControl != null)
                {
                    helperControl.IsExpanded = true;
                    _lastSelectedElement = element;
                }
            }
        }

        public async Task ApplyChanges()
        {
            // Awaits each view model in turn and iterates over a copy, so the list can change
            // during the awaits without breaking the enumeration.
            foreach (var vm in _targetViewModels.ToList())
            {
                await vm.ApplyChanges();
            }
        }

        public void UpdateImage(System.Drawing.Image image)
        {
            // Only the first expanded control gets the image; if none is expanded, nothing
            // happens.
            var currentTargetControl = TargetControls.FirstOrDefault(tc => tc.IsExpanded);
            currentTargetControl?.ViewModel?.TargetViewModel?.UpdateImage(image);
        }

        private void RecreateControls(ISelectionContext context)
        {
            ClearTargetControls();

            // A null context leaves everything cleared and TargetDescriptor unchanged.
            if (context == null)
            {
                return;
            }

            var targetInfo = context.Elements.FirstOrDefault(e => e.Type == ElementType.Target);
            TargetDescriptor = targetInfo?.Element as ITargetDescriptorElement;
            // TargetDescriptor is assigned before this check, so a context with no Target element
            // sets it to null and returns with no controls built.
            if (!(TargetDescriptor?.Element is MobileAutomation.Models.Target))
            {
                return;
            }

            AddTargetControl(TargetDescriptor, true);

            var anchorTargetDescriptors = context.Elements
                .Where(e => e.Type == ElementType.Anchor).Select(e => e.Element).OfType<ITargetDescriptorElement>().ToArray();
            // The target uses index 0 and anchors follow in context order. Example: two anchors
            // become 1 and 2.
            int anchorIndex = 1;
            foreach (var anchor in anchorTargetDescriptors)
            {
                AddTargetControl(anchor, false, anchorIndex++);
            }

            // On the first rebuild the target is already expanded, so it is only remembered. Later
            // rebuilds re-expand whichever element was last selected.
            if (_lastSelectedElement == null)
            {
                _lastSelectedElement = TargetDescriptor;
            }
            else
            {
                SelectElement(_lastSelectedElement);
            }
        }

        private void AddTargetControl(ITargetDescriptorElement target, bool isTarget, int anchorIndex = 0)
        {
            var targetViewModel = new TargetViewModel(_selectionInteraction, _selectionActions, _descriptorProvider);
            var targetControl = new TargetControl(new TargetEditorViewModel(targetViewModel), resizeWindowOnExpandChanged: true);

            // The auto-apply flag is copied before the descriptor is assigned.
            targetViewModel.EnableAutoApplyChanges = EnableAutoApplyChanges;

            targetViewModel.TargetDescriptor = target;
            targetViewModel.AnchorIndex = anchorIndex;

            _targetViewModels.Add(targetViewModel);
            TargetControls.Add(targetControl);

            targetControl.IsExpanded = isTarget;
            // Subscribed after IsExpanded is set, so this initial expansion does not reach
            // ControlExpanded.
            targetControl.Expanded += ControlExpanded;

            targetViewModel.Deleted += ElementDeleted;

            // Only the target pair becomes TargetViewModel and is passed to the selection helper.
            if (isTarget)
            {
                TargetViewModel = targetViewModel;
                SetHelperTarget(targetControl);
            }
        }

        private void ClearTargetControls()
        {
            // Handlers are detached before clearing so that discarded controls and view models no
            // longer call back into this instance.
            TargetControls.ForEach(tc => tc.Expanded -= ControlExpanded);
            _targetViewModels.ForEach(vm => vm.Deleted -= ElementDeleted);

            TargetControls.Clear();
            _targetViewModels.Clear();
        }

        private void ControlExpanded(object sender, EventArgs e)
        {
            if (!(sender is TargetControl control))
            {
                return;
            }

            // Keeps at most one control open, accordion style.
            foreach (var tc in TargetControls.Where(tc => tc != control))
            {
                tc.IsExpanded = false;
            }

            // Reports the expanded element's descriptor to the selection interaction as the
            // selected one.
            _selectionInteraction.SetSelected(control.ViewModel.TargetViewModel.TargetDescriptor);
        }

        private void ElementDeleted(object sender, EventArgs e)
        {
            if (!(sender is TargetViewModel targetViewModel))
            {
                return;
            }

            if (targetViewModel.IsTarget)
            {
                // Deleting the target removes every pair, anchors included.
                ClearTargetControls();
            }
            else
            {
                var targetControl = TargetControls.FirstOrDefault(tc => tc.ViewModel.TargetViewModel == targetViewModel);
                if (targetControl != null)
                {
                    targetControl.Expanded -= ControlExpanded;
                    targetViewModel.Deleted -= ElementDeleted;

                    TargetControls.Remove(targetControl);
                    _targetViewModels.Remove(targetViewModel);
                }
            }
        }

        private void SetHelperTarget(TargetControl targetControl)
        {
            // Skipped when there is no descriptor provider or it returns no
            // ISelectionHelperViewModel.
            if (_descriptorProvider?.GetHelperControl(_selectionInteraction, _selectionActions) is ISelectionHelperViewModel helperControl)
            {
                helperControl.TargetViewModel = targetControl.ViewModel.TargetViewModel;
            }
        }
    }
}
