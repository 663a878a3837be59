using UiPath.MobileAutomation.Activities.Design.ViewModels.Element;

namespace UiPath.MobileAutomation.Activities.Design.Recorder.ViewModels.Contracts
{
    /// <summary>
    /// A selection's helper that works on the target being edited.
    /// </summary>
    internal interface ISelectionHelperViewModel
    {
        TargetViewModel TargetViewModel { get; set; }
    }
}
