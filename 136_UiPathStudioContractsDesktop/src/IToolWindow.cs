using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>Where a tool window docks.</summary>
    public enum LayoutType
    {
        Left,
        Right,
        Bottom,
        Basic,
        Minimalist,
        RightPane,
        /// <summary>The studio's layout with one row of panels per column.</summary>
        OneRowPerColumn,
        /// <summary>The studio's compact layout.</summary>
        Compact,
        /// <summary>The studio's default layout.</summary>
        Default,
        /// <summary>The layout with the designer and another document side by side.</summary>
        SideBySide
    }

    /// <summary>The panels that layouts address by name.</summary>
    public enum PanelName
    {
        None,
        SolutionExplorer
    }

    /// <summary>The state a tool window starts in.</summary>
    public class ToolWindowState
    {
        public LayoutType Layout { get; private set; }

        /// <summary>Shown only as a tab at the side until opened.</summary>
        public bool IsMinimized { get; private set; }

        /// <summary>The panel the state is given for; None when it names no panel.</summary>
        public PanelName PanelName { get; private set; }

        /// <summary>The position among the panels docked on the same side (0: first); -1 when none is given.</summary>
        public int Position { get; private set; } = -1;

        public static ToolWindowState CreateRight() => new ToolWindowState { Layout = LayoutType.Right };

        /// <summary>Docked on the right, at the position given among the panels there.</summary>
        public static ToolWindowState CreateRight(int position) => new ToolWindowState { Layout = LayoutType.Right, Position = position };

        public static ToolWindowState CreateRightMinimized() => new ToolWindowState { Layout = LayoutType.Right, IsMinimized = true };

        public static ToolWindowState CreateLeft(PanelName panelName) => new ToolWindowState { Layout = LayoutType.Left, PanelName = panelName };

        public static ToolWindowState CreateLeftMinimized(PanelName panelName) => new ToolWindowState { Layout = LayoutType.Left, IsMinimized = true, PanelName = panelName };
    }

    /// <summary>
    /// A dockable window of the studio.
    /// </summary>
    public interface IToolWindow
    {
        string DisplayName { get; }

        FrameworkElement WindowContent { get; }

        Brush IconBrush { get; }

        object ViewModel { get; }

        LayoutType InitialLayout { get; }

        bool AllowClose { get; }

        /// <summary>Shown for a while only (such as a search result), not kept in the layouts.</summary>
        bool IsTransient { get; }

        ToolLocation GetLocation(LayoutType layout);

        ToolWindowState InitialState { get; }
    }

    /// <summary>Where a tool window sits in a layout.</summary>
    public enum ToolLocation
    {
        Left,
        Right,
        Bottom,
        Document
    }

    public interface IToolWindowService
    {
        void AddToolWindow(IToolWindow toolWindow);

        LayoutType CurrentLayout { get; }

        IEnumerable<IToolWindow> Tools { get; }

        /// <summary>Null for a tool window that the service does not hold.</summary>
        bool? GetToolWindowIsOpen(IToolWindow toolWindow);

        void ShowToolWindow(IToolWindow toolWindow);

        void CloseToolWindow(IToolWindow toolWindow);

        /// <summary>Hides the tool window in its panel (auto-hide), or shows it again.</summary>
        void SetToolWindowHiddenState(IToolWindow toolWindow, bool isHidden);

        /// <summary>The same; with <paramref name="activate"/>, the tool window shown also takes the focus.</summary>
        void SetToolWindowHiddenState(IToolWindow toolWindow, bool isHidden, bool activate);

        /// <summary>Brings the ribbon's tab forward.</summary>
        void SwitchTab(KnownTabs tab);
    }

    /// <summary>The studio's ribbon tabs.</summary>
    public enum KnownTabs
    {
        Home
    }

    public static class ToolWindowExtensions
    {
        /// <summary>Moves the keyboard focus into the tool window's content; false when it can't take it.</summary>
        public static bool Focus(this IToolWindow toolWindow) => toolWindow.WindowContent?.Focus() == true;
    }
}
