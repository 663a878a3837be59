/*
 * Declares a service that adds global hot keys with a press handler, updates them, and activates,
 * deactivates or checks them by name.
 */
using System;

namespace UiPath.Agent.Services
{
    public interface IGlobalHotKeysService
    {
        bool CanBeActivated(GlobalHotKey hotKey);

        void DeactivateHotkey(string hotKeyName);

        bool ActivateHotKey(string hotKeyName);

        bool AddHotKey(GlobalHotKey hotKey, EventHandler hotKeyPressedHandler);

        bool UpdateHotKey(GlobalHotKey hotKey);

        bool IsActive(string hotKeyName);
    }
}
