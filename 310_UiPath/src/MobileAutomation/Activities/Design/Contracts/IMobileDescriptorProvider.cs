using UiPath.Shared.Recorder.Design.Contracts;
using UiPath.Shared.Recorder.Design.Controls.Contracts;
using UiPath.Shared.Recorder.Main.Contracts;

namespace UiPath.MobileAutomation.Activities.Design.Contracts
{
    /// <summary>
    /// Describes the device's elements for a selection and gives the helper control shown beside it.
    /// </summary>
    internal interface IMobileDescriptorProvider : IDescriptorProvider
    {
        ISelectionControl GetHelperControl(ISelectionInteraction selectionInteraction, ISelectionActions selectionActions);
    }
}
