using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.Authentication
{
    /// <summary>
    /// The view model of one way of signing in to a repository: the login it builds and the error
    /// that keeps the dialog's OK button disabled (null when the input is complete).
    /// </summary>
    public abstract class BaseAuthenticationViewModel : NotifyPropertyChangedImpl
    {
        public abstract ILogin Login { get; }

        public abstract string Error { get; }
    }
}
