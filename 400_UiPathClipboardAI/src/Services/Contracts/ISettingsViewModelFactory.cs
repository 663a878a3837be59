/*
 * Creates the settings view model; omitted arguments give tab 0 and a non-integrated app.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.ClipboardAI.ViewModels.Settings;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ISettingsViewModelFactory
    {
        SettingsViewModel CreateSettingsViewModel(int selectedTab = 0, bool isIntegratedApp = false);
    }
}
