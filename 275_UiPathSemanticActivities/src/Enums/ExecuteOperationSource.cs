/*
 * Where an operation was started; Shortcut is an alias equal to KeyboardShortcut.
 */
namespace UiPath.Semantic.Activities.Enums;

internal enum ExecuteOperationSource
{
    Toolbar,
    DynamicIsland,
    KeyboardShortcut,
    SemaButtonMenu,
    Shortcut = KeyboardShortcut,
    Ui
}
