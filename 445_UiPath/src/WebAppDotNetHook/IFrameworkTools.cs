/*
 * Contract for locating IVisual elements by point, by focus or by a predicate. It also reads
 * element and topmost-window bounds, which are returned as nullable Rect values.
 */
using System;
using System.Windows;

namespace UiPath.WebAppDotNetHook
{
    interface IFrameworkTools
    {
        nint ToolsWindow { get; }

        IVisual FindElementFromPoint(Point pt, Func<IVisual, bool> matchFunc);
        IVisual FindElementFromFocus(Func<IVisual, bool> matchFunc);
        IVisual FindElement(Func<IVisual, bool> matchFunc);

        Rect? GetTopmostWindowPosition(IVisual element);
        Rect? GetElementPosition(IVisual element);
    }
}
