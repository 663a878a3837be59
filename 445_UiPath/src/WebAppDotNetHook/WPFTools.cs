using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace UiPath.WebAppDotNetHook
{
    class WpfVisual : IVisual
    {
        public WpfVisual(DependencyObject element)
        {
            RawElement = element;
        }

        public object RawElement { get; }
    }

    /// <summary>
    /// Element lookup in the visual tree of one WPF window (an HwndSource's root visual). Points and
    /// rectangles are in screen pixels.
    /// </summary>
    class WPFTools : IFrameworkTools
    {
        readonly Visual _root;

        public WPFTools(Visual root, IntPtr hWnd)
        {
            _root = root;
            ToolsWindow = hWnd;
        }

        public nint ToolsWindow { get; }

        public static IVisual CreateVisualFromRaw(object elem)
        {
            return elem is DependencyObject element ? new WpfVisual(element) : null;
        }

        public IVisual FindElementFromPoint(Point pt, Func<IVisual, bool> matchFunc)
        {
            if (_root == null || PresentationSource.FromVisual(_root) == null)
            {
                return null;
            }
            HitTestResult hit = VisualTreeHelper.HitTest(_root, _root.PointFromScreen(pt));
            return hit == null ? null : FindInAncestors(hit.VisualHit, matchFunc);
        }

        public IVisual FindElementFromFocus(Func<IVisual, bool> matchFunc)
        {
            return Keyboard.FocusedElement is DependencyObject focused ? FindInAncestors(focused, matchFunc) : null;
        }

        public IVisual FindElement(Func<IVisual, bool> matchFunc)
        {
            if (_root == null)
            {
                return null;
            }
            var pending = new Queue<DependencyObject>();
            pending.Enqueue(_root);
            while (pending.Count > 0)
            {
                DependencyObject current = pending.Dequeue();
                var visual = new WpfVisual(current);
                if (matchFunc(visual))
                {
                    return visual;
                }
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
                {
                    pending.Enqueue(VisualTreeHelper.GetChild(current, i));
                }
            }
            return null;
        }

        public Rect? GetTopmostWindowPosition(IVisual element)
        {
            if (!(element?.RawElement is Visual visual))
            {
                return null;
            }
            PresentationSource source = PresentationSource.FromVisual(visual);
            return source?.RootVisual is UIElement top ? ScreenRect(top) : null;
        }

        public Rect? GetElementPosition(IVisual element)
        {
            return element?.RawElement is UIElement uiElement ? ScreenRect(uiElement) : null;
        }

        static Rect? ScreenRect(UIElement element)
        {
            if (PresentationSource.FromVisual(element) == null)
            {
                return null;
            }
            Point topLeft = element.PointToScreen(new Point(0, 0));
            Point bottomRight = element.PointToScreen(new Point(element.RenderSize.Width, element.RenderSize.Height));
            return new Rect(topLeft, bottomRight);
        }

        static IVisual FindInAncestors(DependencyObject start, Func<IVisual, bool> matchFunc)
        {
            for (DependencyObject current = start; current != null; current = VisualTreeHelper.GetParent(current))
            {
                var visual = new WpfVisual(current);
                if (matchFunc(visual))
                {
                    return visual;
                }
            }
            return null;
        }
    }
}
