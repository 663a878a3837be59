using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.Presentation.NetCoreWindows;

/// <summary>
/// The keys of the validate and analyze commands that ValidateAndAnalyzeUiService registers with the
/// studio's shortcut service: F8 validates the active file and Shift+F8 the project; Ctrl+F7 validates
/// and analyzes the file, Ctrl+Shift+F7 the project.
/// </summary>
internal static class ShortcutDefinitions
{
    public static KeyGesture ValidateCommand { get; } = new KeyGesture(Key.F8);

    public static KeyGesture ValidateProjectCommand { get; } = new KeyGesture(Key.F8, ModifierKeys.Shift);

    public static KeyGesture AnalyzeAndValidateFileCommand { get; } = new KeyGesture(Key.F7, ModifierKeys.Control);

    public static KeyGesture AnalyzeAndValidateProjectCommand { get; } = new KeyGesture(Key.F7, ModifierKeys.Control | ModifierKeys.Shift);
}
