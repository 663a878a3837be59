/*
 * Sets a global shortcut from text. Blank or whitespace text clears the shortcut and counts as
 * success. Text that GlobalShortcutData cannot parse returns false and leaves the monitor
 * untouched. Any other text sets the parsed shortcut.
 */
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Extensions;

internal static class IGlobalShortcutMonitorExtensions
{
    public static bool SetGlobalShortcut(this IGlobalShortcutMonitor monitor, GlobalShortcutType type, string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            monitor.SetGlobalShortcut(type, null);
            return true;
        }

        if (!GlobalShortcutData.TryParse(text, out var shortcut))
        {
            return false;
        }

        monitor.SetGlobalShortcut(type, shortcut);
        return true;
    }
}
