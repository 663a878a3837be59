/*
 * Backs the ribbon's settings popup. It exposes user info, a command that opens the settings
 * window on a chosen tab, and a command that restarts the tutorial; both commands close the popup.
 * IsOpen reloads user info on every assignment and raises Opened or Closed.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Default;

internal class SettingsPopupViewModel : BaseViewModel, ISettingsPopupViewModel
{
    private readonly IWizardManager _wizardManager;
    private readonly ITutorialManager _tutorialManager;
    private readonly IWindowManager _windowManager;
    private readonly IShortcutsProvider _shortcutsProvider;
    private bool _isOpen;

    public SettingsPopupViewModel(
        IUserInfoViewModel userInfoViewModel,
        IWizardManager wizardManager,
        ITutorialManager tutorialManager,
        IWindowManager windowManager,
        IShortcutsProvider shortcutsProvider)
    {
        _wizardManager = wizardManager;
        _tutorialManager = tutorialManager;
        _windowManager = windowManager;
        _shortcutsProvider = shortcutsProvider;
        UserInfoViewModel = userInfoViewModel;
        // The command parameter must be a SettingsTab for OnShowSettings to receive it.
        OpenSettingsCommand = new Command<SettingsTab>(OnShowSettings);
        RestartTutorialCommand = new Command(OnRestartTutorial);
    }

    public IUserInfoViewModel UserInfoViewModel { get; }

    public ICommand OpenSettingsCommand { get; }

    public ICommand RestartTutorialCommand { get; }

    public string RestartTutorialLabel => UiPath_ClipboardAI.RestartTutorial;

    public bool IsOpen
    {
        get => _isOpen;
        set
        {
            // The result is ignored, so the user info reload and Opened or Closed happen even when
            // the value did not change.
            _ = SetIfChanged(value, ref _isOpen);

            UserInfoViewModel.ReloadUserInfo();

            if (_isOpen)
            {
                Opened?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public event EventHandler Opened;

    public event EventHandler Closed;

    public Task NotifyDeactivateAsync()
    {
        IsOpen = false;
        return Task.CompletedTask;
    }

    private void OnShowSettings(SettingsTab settingsTab)
    {
        // The tab is passed to the wizard manager as the enum's integer value.
        _wizardManager.ShowSettingsWindow((int)settingsTab);
        IsOpen = false;
    }

    private void OnRestartTutorial()
    {
        // The popup closes before the tutorial starts, because Run blocks until the tutorial ends.
        IsOpen = false;
        ResetAndRunTutorial(_tutorialManager, _shortcutsProvider, _windowManager);
    }

    /// <summary>Resets the tutorial and runs it with the global shortcuts and the tray icon off (the settings' help tab does the same).</summary>
    internal static void ResetAndRunTutorial(ITutorialManager tutorialManager, IShortcutsProvider shortcutsProvider, IWindowManager windowManager)
    {
        // If the reset fails, the tutorial is not run and the shortcuts and tray icon are left
        // untouched.
        if (!tutorialManager.Reset())
        {
            return;
        }

        // Global shortcuts and the tray icon are off while the tutorial runs. The finally block
        // restores them in reverse order, even if Run throws.
        shortcutsProvider.EnableGlobalShortcuts(enabled: false);
        windowManager.HideAppTrayIcon();

        try
        {
            // This method will block the thread while the tutorial is running!
            tutorialManager.Run();
        }
        finally
        {
            windowManager.ShowAppTrayIcon();
            shortcutsProvider.EnableGlobalShortcuts(enabled: true);
        }
    }
}
