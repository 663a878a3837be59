using System;
using UiPath.MobileAutomation.Activities.Design.Contracts;
using UiPath.MobileAutomation.Activities.Design.ViewModels.Element;
using UiPath.Shared.Recorder.Design.Controls.Contracts;
using UiPath.Shared.Recorder.Design.ViewModels.Contracts;

namespace UiPath.MobileAutomation.Activities.Design.ViewModels
{
    /// <summary>
    /// The editor of one target or anchor: its element view model and the control that shows it.
    /// </summary>
    internal class TargetEditorViewModel : ITargetEditorViewModel, IElementEditorControlViewModel
    {
        public TargetEditorViewModel(TargetViewModel targetViewModel)
        {
            TargetViewModel = targetViewModel ?? throw new ArgumentNullException(nameof(targetViewModel));
        }

        public TargetViewModel TargetViewModel { get; }

        public ISelectionControl Control { get; set; }
    }
}
