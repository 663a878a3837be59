using UiPath.Shared.Recorder.Design.Controls.Contracts;

namespace UiPath.Shared.Recorder.Design.ViewModels.Contracts
{
    /// <summary>
    /// The view model of an element editor, which knows the control that shows it.
    /// </summary>
    internal interface IElementEditorControlViewModel
    {
        ISelectionControl Control { get; set; }
    }
}
