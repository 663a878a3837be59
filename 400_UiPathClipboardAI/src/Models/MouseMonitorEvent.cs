/*
 * A mouse hook event with its type and cursor position. A handler may call Block to flag it, and
 * nothing clears the flag again.
 */
using System.Drawing;
using UiPath.UIAutomationNext.Win32;

namespace UiPath.ClipboardAI.Models;

internal class MouseMonitorEvent
{
    public MouseMonitorEvent(HookEventType type)
    {
        Type = type;
        IsBlocked = false;
    }

    public HookEventType Type { get; }

    public Point CursorPosition { get; init; }

    public bool IsBlocked { get; private set; }

    public void Block()
    {
        IsBlocked = true;
    }
}
