/*
 * A disposable watcher for global shortcuts that can be switched on and off, takes one shortcut
 * per type, and raises ShortcutPressed.
 */
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.Services.Contracts;
internal interface IGlobalShortcutMonitor : IDisposable
{
    event EventHandler<GlobalShortcutPressedEventArgs> ShortcutPressed;

    bool Enabled { get; set; }
    void SetGlobalShortcut(GlobalShortcutType type, GlobalShortcutData shortcut);
}
