/*
 * Disposable contract for a hosted UI element: keyboard focus, visibility and a load notification.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow
{
    public interface IUIElementAddInContract : IDisposable
    {
        bool IsKeyboardFocusWithin { get; }

        void SetKeyboardFocus();

        void SetVisible(bool visible);

        void OnLoaded();
    }
}
