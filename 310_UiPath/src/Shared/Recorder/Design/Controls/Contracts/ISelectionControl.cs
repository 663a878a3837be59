namespace UiPath.Shared.Recorder.Design.Controls.Contracts
{
    /// <summary>
    /// A control shown in a selection's helper window.
    /// </summary>
    internal interface ISelectionControl
    {
    }
}
