/*
 * Manages system-wide hotkeys for one window, stored by name. The constructor hooks the window's
 * messages, AddHotKey stores a binding with its handler without registering it, and ActivateHotKey
 * and DeactivateHotkey register or release it. UpdateHotKey swaps the key combination while
 * keeping the handler and the active state. When a WM_HOTKEY message arrives, it is matched to a
 * stored entry by id and that entry's handler runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using UiPath.Agent.Utilities;

namespace UiPath.Agent.Services
{
    public class GlobalHotKeysService : IGlobalHotKeysService
    {
        private const int WM_HOTKEY = 0x312;
        
        /// <summary>
        /// Keyed by GlobalHotKey.Name; each entry keeps its handler and reports through Active
        /// whether it is currently registered.
        /// </summary>
        private Dictionary<string, InteropGlobalHotKey> _globalHotKeyInterop;
        private IntPtr _globalHotKeyInteropHandle;

        public GlobalHotKeysService(IntPtr windowHandle)
        {
            _globalHotKeyInterop = new Dictionary<string, InteropGlobalHotKey>();
            // With a zero handle no hook is added and the stored handle stays IntPtr.Zero; entries
            // can still be added.
            if (IntPtr.Zero == windowHandle)
            {
                return;
            }
            var hwndSource = HwndSource.FromHwnd(windowHandle);
            hwndSource?.AddHook(HandleHotkeyMessage);
            _globalHotKeyInteropHandle = hwndSource?.Handle ?? IntPtr.Zero;
        }

        /// <summary>
        /// Checks whether a binding could be turned on, without keeping it registered.
        /// </summary>
        public bool CanBeActivated(GlobalHotKey hotKey)
        {
            if (hotKey.IsEmpty())
            {
                return true;
            }

            var interopHotKey = new InteropGlobalHotKey(hotKey, (s, e) => {});
            // A binding equal to the one this name already holds is accepted without trying to
            // register again.
            if (_globalHotKeyInterop.ContainsKey(hotKey.Name) && _globalHotKeyInterop[hotKey.Name].Equals(interopHotKey))
            {
                return true;
            }

            // Registers on a trial basis and releases it at once, so success only means the
            // combination is free now.
            if (interopHotKey.Register(_globalHotKeyInteropHandle))
            {
                interopHotKey.Unregister();
                return true;
            }

            return false;
        }

        public bool AddHotKey(GlobalHotKey hotKey, EventHandler hotKeyPressedHandler)
        {
            // The first binding under a name wins; a later one with the same name is refused
            // rather than replacing it.
            if (_globalHotKeyInterop.ContainsKey(hotKey.Name))
            {
                return false;
            }

            _globalHotKeyInterop.Add(hotKey.Name, new InteropGlobalHotKey(hotKey, hotKeyPressedHandler));
            return true;
        }

        public bool IsActive(string hotKeyName)
        {
            return _globalHotKeyInterop.TryGetValue(hotKeyName, out var interopHotKey) && interopHotKey.Active;
        }

        public bool ActivateHotKey(string hotKeyName)
        {
            return _globalHotKeyInterop.TryGetValue(hotKeyName, out var interopHotKey) &&
                   interopHotKey.Register(_globalHotKeyInteropHandle);
        }

        public void DeactivateHotkey(string hotKeyName)
        {
            if (_globalHotKeyInterop.TryGetValue(hotKeyName, out var interopHotKey) && interopHotKey.Active)
            {
                interopHotKey.Unregister();
            }
        }

        public bool UpdateHotKey(GlobalHotKey hotKey)
        {
            if (_globalHotKeyInterop.TryGetValue(hotKey.Name, out var interopHotKey))
            {
                // The new entry keeps the old handler, so callers change only the keys.
                var newInteropHotKey = new InteropGlobalHotKey(hotKey, interopHotKey.Handler);
                _globalHotKeyInterop[hotKey.Name] = newInteropHotKey;

                // An inactive entry is just replaced and stays inactive; an active one releases
                // its old registration before the new one registers.
                if (interopHotKey.Active)
                {
                    interopHotKey.Unregister();
                    // If this registration fails, the new entry is already stored but is not
                    // active.
                    return newInteropHotKey.Register(_globalHotKeyInteropHandle);
                }

                return true;
            }

            return false;
        }

        private IntPtr HandleHotkeyMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY)
            {
                // For WM_HOTKEY, wParam holds the id of the hotkey that fired, which is compared
                // with each entry's Id.
                var id = wParam.ToInt32();
                // When nothing matches, the default pair's Value is null; SingleOrDefault throws
                // if two entries share the id.
                var hotKey = _globalHotKeyInterop.SingleOrDefault(x => x.Value.Id == id).Value;
                if (hotKey != null)
                {
                    hotKey.Handler?.Invoke(this, EventArgs.Empty);
                    // Only hotkeys that match an entry are marked handled; other messages go on to
                    // other hooks.
                    handled = true;
                }
            }

            return IntPtr.Zero;
        }
    }
}
