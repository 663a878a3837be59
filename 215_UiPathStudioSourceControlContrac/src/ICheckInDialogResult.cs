using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// What the check-in dialog returns: the changes ticked and the commit message, once closed with OK.
    /// </summary>
    public interface ICheckInDialogResult : ICheckInArgs, IDialogResult
    {
    }
}
