/*
 * User control for a tree of objects. It exposes three bindable dependency properties whose
 * defaults show the toolbar, set the horizontal scroll bar to Auto and leave first-level
 * highlighting off. None of the properties has a change callback, so they only hold values for
 * bindings to read. FocusSearchControl hands keyboard focus to the search control of the inner
 * treeObjects element.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.App.Desktop.Controls;

namespace UiPath.Studio.ObjectBrowser.Views
{
    public partial class ObjectBrowserTreeView : UserControl
    {
        /// <summary>
        /// Defaults to true, so the toolbar is shown unless a host sets it to false.
        /// </summary>
        public static readonly DependencyProperty ShowToolbarProperty = DependencyProperty.Register(
            "ShowToolbar",
            typeof(bool),
            typeof(ObjectBrowserTreeView),
            new PropertyMetadata(true));

        /// <summary>
        /// Auto shows the horizontal scroll bar only when the content is wider than the view.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.Register(
            "HorizontalScrollBarVisibility",
            typeof(ScrollBarVisibility),
            typeof(ObjectBrowserTreeView),
            new PropertyMetadata(ScrollBarVisibility.Auto));

        /// <summary>
        /// Off by default, so first-level nodes look like the rest unless a host turns this on.
        /// </summary>
        public static readonly DependencyProperty HighlightFirstLevelNodesProperty = DependencyProperty.Register(
            "HighlightFirstLevelNodes",
            typeof(bool),
            typeof(ObjectBrowserTreeView),
            new PropertyMetadata(false));

        public ObjectBrowserTreeView()
        {
            InitializeComponent();
        }

        public bool ShowToolbar
        {
            get { return (bool)GetValue(ShowToolbarProperty); }
            set { SetValue(ShowToolbarProperty, value); }
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        public bool HighlightFirstLevelNodes
        {
            get { return (bool)GetValue(HighlightFirstLevelNodesProperty); }
            set { SetValue(HighlightFirstLevelNodesProperty, value); }
        }

        /// <summary>
        /// Internal, so only code in this assembly can move focus to the tree's search box.
        /// </summary>
        internal void FocusSearchControl()
        {
            this.treeObjects.FocusSearchControl();
        }
    }
}
