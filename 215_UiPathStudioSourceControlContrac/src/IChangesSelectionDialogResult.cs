using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// What a changes dialog (such as undo) returns: the changes ticked, once closed with OK.
    /// </summary>
    public interface IChangesSelectionDialogResult : IChangesSelection, IDialogResult
    {
    }
}
