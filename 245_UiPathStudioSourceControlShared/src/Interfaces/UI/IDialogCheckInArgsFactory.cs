using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    /// <summary>
    /// Check-in arguments taken from the check-in dialog.
    /// </summary>
    public interface IDialogCheckInArgsFactory : ICheckInArgsFactory
    {
    }
}
