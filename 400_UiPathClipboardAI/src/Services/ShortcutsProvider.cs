/*
 * Registers the user's global keyboard shortcuts against the toolbar window and re-raises presses
 * as ShortcutActivated events. MonitorGlobalShortcuts must run first: it loads shortcuts from user
 * settings, falling back to defaults, creates the monitor and pushes every stored shortcut into
 * it. UpdateShortcuts replaces all six shortcuts, re-applies them to the monitor, raises
 * ShortcutsStatusUpdated and starts saving them to user settings in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Extensions;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.Services;

[RegistrationOrder(40, RegistrationPhase.ActivityDependenciesSetup)]
internal class ShortcutsProvider : IShortcutsProvider, IDisposable
{
    /// <summary>
    /// Current shortcut text per type; filled by InitializeShortcuts and overwritten by
    /// UpdateShortcuts.
    /// </summary>
    private readonly Dictionary<GlobalShortcutType, string> _shortcuts = new();
    private readonly IWindowManager _windowManager;
    private readonly IUserSettingsProvider _userSettingsProvider;
    private readonly IGlobalShortcutMonitorBuilder _globalShortcutMonitorBuilder;
    /// <summary>
    /// Null until MonitorGlobalShortcuts runs; EnableGlobalShortcuts and UpdateShortcuts
    /// dereference it, so they require monitoring to have started.
    /// </summary>
    private IGlobalShortcutMonitor _globalShortcutMonitor;

    public ShortcutsProvider(IGlobalShortcutMonitorBuilder globalShortcutMonitorBuilder, IWindowManager windowManager, IUserSettingsProvider userSettingsProvider)
    {
        _globalShortcutMonitorBuilder = globalShortcutMonitorBuilder;
        _windowManager = windowManager;
        _userSettingsProvider = userSettingsProvider;
    }

    public event EventHandler ShortcutsStatusUpdated;

    public event EventHandler<GlobalShortcutType> ShortcutActivated;

    public void MonitorGlobalShortcuts()
    {
        // A second call returns here, so shortcuts are loaded and the monitor is created only once
        // per instance.
        if (_globalShortcutMonitor != null)
        {
            return;
        }

        InitializeShortcuts();
        var handle = _windowManager.GetToolbarWindow().WindowHandle;
        _globalShortcutMonitor = _globalShortcutMonitorBuilder.CreateMonitor(handle);
        _globalShortcutMonitor.ShortcutPressed += GlobalShortcutMonitorShortcutPressed;
        _shortcuts.ForEach(s => _globalShortcutMonitor.SetGlobalShortcut(s.Key, s.Value));
        ShortcutsStatusUpdated?.Invoke(this, EventArgs.Empty);
    }

    public string GetShortcut(GlobalShortcutType type)
    {
        // Returns an empty string for a type with no stored entry, for example RegionSelection
        // before any UpdateShortcuts call.
        return _shortcuts.TryGetValue(type, out var shortcut) ? shortcut : string.Empty;
    }

    public string GetDefaultShortcut(GlobalShortcutType type)
    {
        // Only Copy and Paste have defaults; every other type yields an empty string.
        return s_defaultShortcuts.TryGetValue(type, out var shortcut) ? shortcut : string.Empty;
    }

    public void EnableGlobalShortcuts(bool enabled)
    {
        _globalShortcutMonitor.Enabled = enabled;
    }

    public void UpdateShortcuts(string copyShortcut, string pasteShortcut, string extractTableShortcut, string regionSelectionShortcut, string pasteWithMapperShortcut, string fixInMapperShortcut)
    {
        _shortcuts[GlobalShortcutType.Copy] = copyShortcut;
        _shortcuts[GlobalShortcutType.Paste] = pasteShortcut;
        _shortcuts[GlobalShortcutType.ExtractTable] = extractTableShortcut;
        _shortcuts[GlobalShortcutType.RegionSelection] = regionSelectionShortcut;
        _shortcuts[GlobalShortcutType.PasteWithMapper] = pasteWithMapperShortcut;
        _shortcuts[GlobalShortcutType.FixInMapper] = fixInMapperShortcut;
        _shortcuts.ForEach(s => _globalShortcutMonitor.SetGlobalShortcut(s.Key, s.Value));
        ShortcutsStatusUpdated?.Invoke(this, EventArgs.Empty);
        PersistShortcuts();
    }

    public void Dispose()
    {
        _globalShortcutMonitor?.Dispose();
    }

    private void GlobalShortcutMonitorShortcutPressed(object sender, GlobalShortcutPressedEventArgs e)
    {
        // RegionSelection presses stop here and are never raised through ShortcutActivated.
        if (e.Type != GlobalShortcutType.RegionSelection)
        {
            OnShortcutActivated(e.Type);
        }
    }

    private void PersistShortcuts()
    {
        // The save is started without awaiting, so UpdateShortcuts returns before the settings are
        // written.
        _userSettingsProvider.UpdateAsync(settings =>
        {
            _shortcuts.ForEach(s => settings.SetShortcuts((int)s.Key, s.Value));
        }).DoNotAwait();
    }

    private void InitializeShortcuts()
    {
        var settings = _userSettingsProvider.UserSettings;
        // RegionSelection is skipped, so it has no entry until UpdateShortcuts sets one; a missing
        // stored value falls back to the default, so ExtractTable with nothing saved becomes an
        // empty string.
        Enum.GetValues(typeof(GlobalShortcutType))
            .OfType<GlobalShortcutType>()
            .Where(s => s != GlobalShortcutType.RegionSelection)
            .ForEach(s =>
            {
                _shortcuts[s] = settings.GetShortcuts((int)s) ?? GetDefaultShortcut(s);
            });
    }

    private void OnShortcutActivated(GlobalShortcutType e)
    {
        ShortcutActivated?.Invoke(this, e);
    }

    private static readonly Dictionary<GlobalShortcutType, string> s_defaultShortcuts = new()
    {
        { GlobalShortcutType.Copy, "Ctrl+Alt+C" },
        { GlobalShortcutType.Paste, "Ctrl+Alt+V" },
    };
}
