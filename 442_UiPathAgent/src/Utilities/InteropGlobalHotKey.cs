/*
 * Wraps one global hotkey. It turns a WPF key and modifiers into a virtual-key code and gives the
 * hotkey a process-wide id, then registers or unregisters it with the native hotkey API against a
 * window handle. The stored handle marks the key as active, so Unregister only does work after a
 * successful Register. An empty hotkey, with no key and no modifiers, counts as registered without
 * any native call.
 */
using System;
using System.Windows.Input;
using UiPath.Agent.Services;
using UiPath.Shared;

namespace UiPath.Agent.Utilities
{
    class InteropGlobalHotKey : IEquatable<InteropGlobalHotKey>
    {
        /// <summary>
        /// Shared by all instances. The constructor pre-increments it, so the first hotkey gets Id
        /// 1 and later ones get 2, 3 and so on.
        /// </summary>
        private static int _nextId = 0;

        /// <summary>
        /// When registration fails with this code, nothing is traced, but Register still returns
        /// false.
        /// </summary>
        private const uint ERROR_HOTKEY_ALREADY_REGISTERED = 1409;

        /// <summary>
        /// Zero means not registered. Active is derived from this value.
        /// </summary>
        private IntPtr _hotKeyInteropHwnd = IntPtr.Zero;

        public InteropGlobalHotKey(GlobalHotKey globalHotKey, EventHandler handler)
        {
            uint vKey = (uint)KeyInterop.VirtualKeyFromKey(globalHotKey.Key);

            Id = ++_nextId;
            VirtualKey = vKey;
            Flags = globalHotKey.ModifierKeys;
            Handler = handler;
        }

        public int Id { get; }
        public uint VirtualKey { get; }
        public ModifierKeys Flags { get; }
        public bool Active => _hotKeyInteropHwnd != IntPtr.Zero;
        public EventHandler Handler { get; }

        public bool IsEmpty()
        {
            return Flags == ModifierKeys.None && VirtualKey == 0;
        }

        public bool Register(IntPtr hotKeyInteropHwnd)
        {
            if (hotKeyInteropHwnd == IntPtr.Zero)
            {
                return false;
            }

            // Empty hotkeys skip the native call but still store the handle, so Active becomes
            // true for them.
            if (!IsEmpty())
            {
                bool success = GlobalHotKeysNativeMethods.RegisterHotKey(hotKeyInteropHwnd, Id, Flags, VirtualKey);
                if (!success)
                {
                    // The parameterless Win32Exception reads the last Win32 error, so it must be
                    // created right after the failed call, before any other native call.
                    var error = new System.ComponentModel.Win32Exception();
                    if (error.NativeErrorCode != ERROR_HOTKEY_ALREADY_REGISTERED)
                    {
                        error.Trace($"Agent hotkey register key:{VirtualKey} flags:{Flags}");
                    }
                    return false;
                }
            }

            _hotKeyInteropHwnd = hotKeyInteropHwnd;
            return true;
        }


        public void Unregister()
        {
            if (_hotKeyInteropHwnd == IntPtr.Zero)
            {
                return;
            }

            // Empty hotkeys were never registered natively, so only the stored handle is cleared
            // for them.
            if (!IsEmpty())
            {
                bool success = GlobalHotKeysNativeMethods.UnregisterHotKey(_hotKeyInteropHwnd, Id);
                if (!success)
                {
                    new System.ComponentModel.Win32Exception().Trace($"Agent hotkey unregister key:{VirtualKey} flags:{Flags}");
                }
            }
            _hotKeyInteropHwnd = IntPtr.Zero;
        }

        /// <summary>
        /// Id and Handler are ignored, so two instances with the same key and modifiers compare
        /// equal.
        /// </summary>
        public bool Equals(InteropGlobalHotKey other)
        {
            return Flags == other.Flags && VirtualKey == other.VirtualKey;
        }
    }
}
