using UiPath.MobileAutomation.Activities.Design.ViewModels.Element;
using UiPath.Shared.Recorder.Design.Controls.Contracts;

namespace UiPath.MobileAutomation.Activities.Design.Contracts
{
    /// <summary>
    /// An editor of a selection's target, shown by a selection control.
    /// </summary>
    internal interface IBaseTargetEditorViewModel
    {
        TargetViewModel TargetViewModel { get; }

        ISelectionControl Control { get; set; }
    }
}
