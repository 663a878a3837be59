/*
 * Receiver of mouse monitor events, with a per-type filter, IsTrackedEventType, and a handler that
 * takes one MouseMonitorEvent.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.ClipboardAI.Models;
using UiPath.UIAutomationNext.Win32;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IMouseEventHookListener
    {
        bool IsTrackedEventType(HookEventType type);

        void HandleMouseEvent(MouseMonitorEvent e);
    }
}
