/*
 * Registers global hotkeys for one window and turns the window's hotkey messages into
 * ShortcutPressed events. The constructor hooks the window procedure through the hook factory and
 * starts enabled. Each shortcut type is stored in _registeredShortcuts, and the enum value doubles
 * as the Win32 hotkey id, so WindowWndProc can map the message's wParam back to the type.
 * Registration with the OS follows the Enabled flag, while the dictionary keeps every shortcut
 * either way, so disabling and re-enabling restores the same set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.Services
{
    internal class GlobalShortcutMonitor : IGlobalShortcutMonitor
    {
        private readonly IWin32Service _win32Service;
        private readonly ITaggedLogger _logger;
        /// <summary>
        /// Holds every configured shortcut whether or not it is currently registered with the OS;
        /// Enable and Disable read from it.
        /// </summary>
        private readonly IDictionary<GlobalShortcutType, GlobalShortcutData> _registeredShortcuts = new Dictionary<GlobalShortcutType, GlobalShortcutData>();
        private readonly IDisposable _hook;
        private readonly IntPtr _hWnd;
        private bool _enabled;
        public GlobalShortcutMonitor(IntPtr hWnd, IWin32Service win32Service, IWindowMessageHookFactory hookFactory, ITaggedLogger logger)
        {
            _win32Service = win32Service;
            _logger = logger;
            _hWnd = hWnd;
            _hook = hookFactory.CreateHook(_hWnd, WindowWndProc);
            _enabled = true;
        }
        public event EventHandler<GlobalShortcutPressedEventArgs> ShortcutPressed;
        public bool Enabled
        {
            get => _enabled;
            set
            {
                // The early return keeps a repeated assignment from registering or unregistering
                // the same hotkeys twice.
                if (_enabled == value)
                    return;

                _enabled = value;
                if (value)
                    Enable();
                else
                    Disable();
            }
        }
        public void SetGlobalShortcut(GlobalShortcutType type, GlobalShortcutData shortcut)
        {
            // A null shortcut clears the type. Disable runs before Remove because Disable finds
            // what to unregister by looking in the dictionary.
            if (shortcut is null)
            {
                Disable(type);
                _registeredShortcuts.Remove(type);
                return;
            }

            // Setting an equal shortcut again is a no-op, which avoids needless unregister and
            // register calls.
            if (_registeredShortcuts.TryGetValue(type, out var data) && data.Equals(shortcut))
                return;

            if (_enabled)
                Disable(type);

            // The entry is stored before Enable(type) because Enable reads the new modifiers and
            // key from the dictionary.
            _registeredShortcuts[type] = shortcut;
            if (_enabled)
                Enable(type);
        }
        public void Dispose()
        {
            // The message hook is released first, then every stored hotkey is unregistered.
            _hook.Dispose();
            Disable();
            _registeredShortcuts.Clear();
        }
        private IntPtr WindowWndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_HOTKEY = 0x0312;

            if (msg != WM_HOTKEY)
                return IntPtr.Zero;

            // The hotkey id passed at registration is the enum value, so wParam casts straight
            // back to the shortcut type.
            var shortcutType = (GlobalShortcutType)wParam.ToInt32();
            if (!_registeredShortcuts.TryGetValue(shortcutType, out var data))
                return IntPtr.Zero;

            _logger.Info?.Write($"WindowWndProc ::: Shortcut {data}");
            ShortcutPressed?.Invoke(this, new GlobalShortcutPressedEventArgs(shortcutType));
            // Only hotkeys found in the dictionary are marked handled; other messages pass on
            // untouched.
            handled = true;
            return IntPtr.Zero;
        }
        private void Enable(GlobalShortcutType? shortcutType = null)
        {
            // A null shortcutType matches every entry, so Enable() registers all shortcuts and
            // Enable(type) registers just one.
            _registeredShortcuts.Where(s => !shortcutType.HasValue || s.Key == shortcutType.Value)
                .ForEach(s => _win32Service.RegisterGlobalShortcut(_hWnd, (int)s.Key, s.Value.Modifiers, s.Value.Key));
        }
        private void Disable(GlobalShortcutType? shortcutType = null)
        {
            _registeredShortcuts.Where(s => !shortcutType.HasValue || s.Key == shortcutType.Value)
                .ForEach(s => _win32Service.RemoveGlobalShortcut(_hWnd, (int)s.Key));
        }
    }
}
