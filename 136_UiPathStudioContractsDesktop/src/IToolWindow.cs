using System.Windows;
using System.Windows.Media;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>Where a tool window docks.</summary>
    public enum LayoutType
    {
        Left,
        Right,
        Bottom
    }

    /// <summary>The state a tool window starts in.</summary>
    public class ToolWindowState
    {
        public LayoutType Layout { get; private set; }

        /// <summary>Shown only as a tab at the side until opened.</summary>
        public bool IsMinimized { get; private set; }

        public static ToolWindowState CreateRightMinimized() => new ToolWindowState { Layout = LayoutType.Right, IsMinimized = true };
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
