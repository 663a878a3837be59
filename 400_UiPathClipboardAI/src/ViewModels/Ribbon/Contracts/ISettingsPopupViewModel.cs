/*
 * Settings popup exposing the user info view model and commands to open settings and restart the
 * tutorial.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using UiPath.ClipboardAI.ViewModels.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ISettingsPopupViewModel : IPopupViewModel
    {
        IUserInfoViewModel UserInfoViewModel { get; }

        ICommand OpenSettingsCommand { get; }

        ICommand RestartTutorialCommand { get; }
    }
}
