using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;

namespace UiPath.WebAppDotNetHook
{
    class WinFormsVisual : IVisual
    {
        public WinFormsVisual(Control control)
        {
            RawElement = control;
        }

        public object RawElement { get; }
    }

    /// <summary>
    /// Element lookup among the controls under one WinForms control. Points and rectangles are in
    /// screen pixels.
    /// </summary>
    class WinFormsTools : IFrameworkTools
    {
        readonly Control _root;

        public WinFormsTools(Control root, IntPtr hWnd)
        {
            _root = root;
            ToolsWindow = hWnd;
        }

        public nint ToolsWindow { get; }

        public static IVisual CreateVisualFromRaw(object elem)
        {
            return elem is Control control ? new WinFormsVisual(control) : null;
        }

        public IVisual FindElementFromPoint(Point pt, Func<IVisual, bool> matchFunc)
        {
            var screenPoint = new System.Drawing.Point((int)pt.X, (int)pt.Y);
            if (_root == null || !_root.RectangleToScreen(_root.ClientRectangle).Contains(screenPoint))
            {
                return null;
            }
            Control deepest = _root;
            for (Control child = _root; child != null; child = deepest.GetChildAtPoint(deepest.PointToClient(screenPoint)))
            {
                deepest = child;
            }
            return FindInAncestors(deepest, matchFunc);
        }

        public IVisual FindElementFromFocus(Func<IVisual, bool> matchFunc)
        {
            if (_root == null || !_root.ContainsFocus)
            {
                return null;
            }
            Control focused = _root;
            while (!focused.Focused)
            {
                Control next = null;
                foreach (Control child in focused.Controls)
                {
                    if (child.ContainsFocus)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    break;
                }
                focused = next;
            }
            return FindInAncestors(focused, matchFunc);
        }

        public IVisual FindElement(Func<IVisual, bool> matchFunc)
        {
            if (_root == null)
            {
                return null;
            }
            var pending = new Queue<Control>();
            pending.Enqueue(_root);
            while (pending.Count > 0)
            {
                Control current = pending.Dequeue();
                var visual = new WinFormsVisual(current);
                if (matchFunc(visual))
                {
                    return visual;
                }
                foreach (Control child in current.Controls)
                {
                    pending.Enqueue(child);
                }
            }
            return null;
        }

        public Rect? GetTopmostWindowPosition(IVisual element)
        {
            if (!(element?.RawElement is Control control))
            {
                return null;
            }
            return ScreenRect(control.TopLevelControl ?? control);
        }

        public Rect? GetElementPosition(IVisual element)
        {
            return element?.RawElement is Control control ? ScreenRect(control) : null;
        }

        static Rect? ScreenRect(Control control)
        {
            if (!control.IsHandleCreated)
            {
                return null;
            }
            System.Drawing.Rectangle r = control.RectangleToScreen(control.ClientRectangle);
            return new Rect(r.X, r.Y, r.Width, r.Height);
        }

        static IVisual FindInAncestors(Control start, Func<IVisual, bool> matchFunc)
        {
            for (Control current = start; current != null; current = current.Parent)
            {
                var visual = new WinFormsVisual(current);
                if (matchFunc(visual))
                {
                    return visual;
                }
            }
            return null;
        }
    }
}
