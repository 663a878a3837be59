using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Default;
using UiPath.Shared.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Settings;

/// <summary>
/// Settings tab for help: restarts the tutorial and downloads the collected diagnostics. It holds
/// no settings, so there is nothing to save.
/// </summary>
internal class HelpTabViewModel : BaseTabViewModel
{
    private readonly ITutorialManager _tutorialManager;
    private readonly IWindowManager _windowManager;
    private readonly IWindowService _windowService;
    private readonly IShortcutsProvider _shortcutsProvider;
    private readonly IDiagnosticsService _diagnosticsService;

    public HelpTabViewModel(
        bool isIntegratedApp,
        ITutorialManager tutorialManager,
        IWindowManager windowManager,
        IWindowService windowService,
        IShortcutsProvider shortcutsProvider,
        IDiagnosticsService diagnosticsService)
    {
        IsIntegratedApp = isIntegratedApp;
        _tutorialManager = tutorialManager;
        _windowManager = windowManager;
        _windowService = windowService;
        _shortcutsProvider = shortcutsProvider;
        _diagnosticsService = diagnosticsService;
        RestartTutorialCommand = new Command(OnRestartTutorial);
        DownloadDiagnosticsCommand = new Command(OnDownloadDiagnostics);
    }

    public override int Id => (int)SettingsTab.Help;
    public override string Header => UiPath_ClipboardAI.Help;
    public bool IsIntegratedApp { get; }
    public bool HasDiagnostics => _diagnosticsService.HasDataCollection();
    public ICommand RestartTutorialCommand { get; }
    public ICommand DownloadDiagnosticsCommand { get; }
    public override bool HasChanges => false;
    public override Task SaveAsync() => Task.CompletedTask;
    public override bool IsValid() => true;

    private void OnRestartTutorial()
    {
        // The tutorial cannot run over an open mapper.
        if (_windowManager.IsSchemaMatchingWindowOpen())
        {
            _windowService.ShowWarning(UiPath_ClipboardAI.CloseMapperBeforeRestartingTutorial);
            return;
        }

        _windowManager.CloseSettingsWindow();
        SettingsPopupViewModel.ResetAndRunTutorial(_tutorialManager, _shortcutsProvider, _windowManager);
    }

    private void OnDownloadDiagnostics() => _diagnosticsService.DownloadDataCollectionArchive();
}
