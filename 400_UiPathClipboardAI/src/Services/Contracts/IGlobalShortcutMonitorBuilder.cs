/*
 * Creates a global shortcut monitor bound to the given native window handle.
 */
namespace UiPath.ClipboardAI.Services.Contracts;
internal interface IGlobalShortcutMonitorBuilder
{
    IGlobalShortcutMonitor CreateMonitor(nint hWnd);
}
