/*
 * Manages global shortcuts. It reads the current and default shortcut string for each
 * GlobalShortcutType, enables or disables them, starts monitoring, replaces all of them in one
 * call, and raises status and activation events.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UiPath.ClipboardAI.Enums;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IShortcutsProvider
    {
        event EventHandler ShortcutsStatusUpdated;

        event EventHandler<GlobalShortcutType> ShortcutActivated;

        string GetShortcut(GlobalShortcutType type);

        string GetDefaultShortcut(GlobalShortcutType type);

        void EnableGlobalShortcuts(bool enabled);

        /// <summary>
        /// All six shortcut strings are passed by position, so argument order must match this
        /// parameter list.
        /// </summary>
        void UpdateShortcuts(
            string copyShortcut, 
            string pasteShortcut, 
            string extractTableShortcut, 
            string regionSelectionShortcut, 
            string pasteWithMapperShortcut, 
            string fixInMapperShortcut);

        void MonitorGlobalShortcuts();
    }
}
