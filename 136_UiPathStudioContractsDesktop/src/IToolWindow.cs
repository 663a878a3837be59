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
        RightPane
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

        ToolWindowState InitialState { get; }
    }

    public interface IToolWindowService
    {
        void AddToolWindow(IToolWindow toolWindow);
    }
}
