namespace UiPath.MobileAutomation.Activities.Design.Contracts
{
    /// <summary>
    /// The editor of one target or anchor, shown by a target control.
    /// </summary>
    internal interface ITargetEditorViewModel : IBaseTargetEditorViewModel
    {
    }
}
