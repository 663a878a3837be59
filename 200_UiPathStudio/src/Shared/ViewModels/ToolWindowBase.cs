using System.Windows;
using System.Windows.Media;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Shared.ViewModels
{
    /// <summary>
    /// Base of the tool windows: the content shown, its icon, and where the window starts.
    /// </summary>
    public abstract class ToolWindowBase : NotifyPropertyChangedImpl, IToolWindow
    {
        private FrameworkElement _windowContent;
        private Brush _iconBrush;

        public abstract string DisplayName { get; }

        /// <summary>The tool tip of the window's tab: its name unless the window gives another.</summary>
        public virtual string TabToolTip => DisplayName;

        public FrameworkElement WindowContent
        {
            get => _windowContent;
            protected set => SetIfChanged(value, ref _windowContent);
        }

        public Brush IconBrush
        {
            get => _iconBrush;
            protected set => SetIfChanged(value, ref _iconBrush);
        }

        /// <summary>The content's data context.</summary>
        public object ViewModel => WindowContent?.DataContext;

        public LayoutType InitialLayout { get; private set; }

        public virtual bool IsTransient => false;

        /// <summary>The side of the window that the tool sits on (its initial layout's side, whatever the layout).</summary>
        public virtual ToolLocation GetLocation(LayoutType layout) => InitialLayout switch
        {
            LayoutType.Left => ToolLocation.Left,
            LayoutType.Bottom => ToolLocation.Bottom,
            _ => ToolLocation.Right
        };

        public ToolWindowState InitialState { get; private set; }

        /// <summary>False for the panels that the user may only minimize.</summary>
        public bool AllowClose { get; protected set; } = true;

        /// <summary>What the window lets go of when it is closed (its subscriptions, its cached content).</summary>
        protected virtual void OnClose()
        {
        }

        /// <summary>Where the window is docked, and in which state, when it is first shown.</summary>
        protected void SetInitialState(LayoutType layout, ToolWindowState state)
        {
            InitialLayout = layout;
            InitialState = state;
        }

        /// <summary>Where the window is docked when it is first shown, in its default state.</summary>
        protected void SetInitialState(LayoutType layout)
        {
            InitialLayout = layout;
        }
    }
}
