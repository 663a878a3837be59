using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Result of the credentials dialog: whether it was accepted and the login entered.
    /// </summary>
    public interface ICredentialsDialogResult : IDialogResult, IHasLogin
    {
    }
}
