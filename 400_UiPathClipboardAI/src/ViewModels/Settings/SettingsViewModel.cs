/*
 * Hosts the settings window over a list of tabs. Each tab's Changed event recomputes HasChanges as
 * whether any tab has changes. Save checks every tab's validity first, then awaits SaveAsync on
 * each changed tab in list order and closes the window. Cancel closes the window without saving.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.UIAutomationNext;

namespace UiPath.ClipboardAI.ViewModels.Settings;

internal class SettingsViewModel : BaseWindowViewModel
{
    private bool _hasChanges;
    public SettingsViewModel(IOperationModeService operationModeService, IWizardManager wizardManager, List<ITabViewModel> tabs, ITabViewModel selectedTab = default)
        : base(wizardManager)
    {
        SaveCommand = new Command(() => Save().DoNotAwait());
        CancelCommand = new Command(Cancel);
        Tabs = tabs;
        SelectedTab = selectedTab;
        tabs.ForEach(tab => tab.Changed += (_, _) => UpdateHasChanges());
        // Outside the integrated mode, " Community Edition" is appended to the displayed version.
        Version = operationModeService.IsIntegrated ? AppSettings.DisplayVersion : AppSettings.DisplayVersion + " Community Edition";
    }

    public ICommand SaveCommand { get; }
    public ICommand CancelCommand { get; }
    public List<ITabViewModel> Tabs { get; }
    public ITabViewModel SelectedTab { get; set; }
    public string Version { get; }

    public bool HasChanges
    {
        get => _hasChanges;
        set => SetIfChanged(value, ref _hasChanges);
    }

    private void UpdateHasChanges()
    {
        HasChanges = Tabs.Any(tab => tab.HasChanges);
    }

    private async Task Save()
    {
        // All stops at the first invalid tab, so later tabs are not validated and nothing is
        // saved; a tab's IsValid may show its own error.
        if (!Tabs.All(t => t.IsValid()))
        {
            return;
        }

        foreach (var tab in Tabs)
        {
            if (tab.HasChanges)
            {
                await tab.SaveAsync();
            }
        }

        Cancel();
    }

    private void Cancel()
    {
        Window.Close();
    }
}
