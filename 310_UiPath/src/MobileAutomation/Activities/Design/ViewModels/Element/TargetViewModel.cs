using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.MobileAutomation.Activities.Design.Contracts;
using UiPath.MobileAutomation.Contracts.Target;
using UiPath.Shared.Activities.Design.ViewModels;
using UiPath.Shared.Recorder.Design.Services.Contracts;
using UiPath.Shared.Recorder.Main.Contracts;

namespace UiPath.MobileAutomation.Activities.Design.ViewModels.Element
{
    /// <summary>
    /// One target (anchor index 0) or anchor (index 1 and up) of a selection, as its editor shows it.
    /// An element that has left the selection, or whose target has no selector left, is deleted when the
    /// changes are applied.
    /// </summary>
    internal class TargetViewModel : BaseViewModel
    {
        private readonly ISelectionInteraction _selectionInteraction;
        private readonly ISelectionActions _selectionActions;
        private readonly IMobileDescriptorProvider _descriptorProvider;

        private ITargetDescriptorElement _targetDescriptor;
        private bool _enableAutoApplyChanges;
        private bool _isInSelection = true;
        private System.Drawing.Image _image;

        public TargetViewModel(ISelectionInteraction selectionInteraction, ISelectionActions selectionActions,
            IMobileDescriptorProvider descriptorProvider)
        {
            _selectionInteraction = selectionInteraction;
            _selectionActions = selectionActions;
            _descriptorProvider = descriptorProvider;
        }

        public event EventHandler Deleted;

        public ITargetDescriptorElement TargetDescriptor
        {
            get => _targetDescriptor;
            set
            {
                if (SetIfChanged(ref _targetDescriptor, value))
                {
                    _isInSelection = value != null;
                }
            }
        }

        public int AnchorIndex { get; set; }

        public bool IsTarget => AnchorIndex == 0;

        public bool EnableAutoApplyChanges
        {
            get => _enableAutoApplyChanges;
            set => SetIfChanged(ref _enableAutoApplyChanges, value);
        }

        /// <summary>
        /// The latest picture of the element, shown while its editor is expanded.
        /// </summary>
        public System.Drawing.Image Image
        {
            get => _image;
            private set => SetIfChanged(ref _image, value);
        }

        /// <summary>
        /// Notes whether this element is still one of the selection's elements.
        /// </summary>
        public void SelectionUpdated(ISelectionContext context, ISelectionCustomData customData)
        {
            _isInSelection = context?.Elements.Any(e => ReferenceEquals(e.Element, TargetDescriptor)) ?? false;
        }

        public Task ApplyChanges()
        {
            if (!_isInSelection || (TargetDescriptor?.Element is MobileAutomation.Models.BaseTarget target && !target.HasContent()))
            {
                Deleted?.Invoke(this, EventArgs.Empty);
            }

            return Task.CompletedTask;
        }

        public void UpdateImage(System.Drawing.Image image)
        {
            Image = image;
        }
    }
}
