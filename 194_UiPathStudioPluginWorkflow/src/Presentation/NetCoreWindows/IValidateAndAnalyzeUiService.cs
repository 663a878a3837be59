/*
 * Contract for the UI that validates, or analyzes and validates, a file or the project through
 * four task commands, with hooks for command refresh, initialization, shortcuts and building the
 * UI.
 */
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Presentation.NetCoreWindows;

internal interface IValidateAndAnalyzeUiService
{
    TaskCommand AnalyzeAndValidateFileCommand { get; }
    TaskCommand AnalyzeAndValidateProjectCommand { get; }
    
    TaskCommand ValidateCommand { get; }
    TaskCommand ValidateProjectCommand { get; }
    
    void RaiseCanExecuteChanged();
    void Initialize();
    void RegisterShortcuts(IShortcutService shortcutService);
    void ConstructUI();
}
