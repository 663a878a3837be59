using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace UiPath.Studio.App.Desktop.Controls
{
    /// <summary>
    /// A tree panel with a search box above it. Its data context is an
    /// <see cref="Trees.IGenericTreeViewModel"/>: the tree shows its Nodes (each with DisplayName,
    /// Children, IsExpanded, IsSelected, IsVisible) and the box runs its SearchCommand.
    /// </summary>
    public class GenericTreeView : UserControl, UiPath.Studio.Contracts.Desktop.IInfoBarService
    {
        private readonly SearchControl _searchControl;
        private readonly DockPanel _infoBar;
        private readonly TextBlock _infoBarText;
        private readonly Button _infoBarClose;

        public GenericTreeView()
        {
            _searchControl = new SearchControl();
            _searchControl.SetBinding(SearchControl.SearchCommandProperty, new Binding("SearchCommand"));
            DockPanel.SetDock(_searchControl, Dock.Top);

            var itemTemplate = new HierarchicalDataTemplate { ItemsSource = new Binding("Children") };
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("DisplayName"));
            itemTemplate.VisualTree = text;

            var itemStyle = new Style(typeof(TreeViewItem));
            itemStyle.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay }));
            itemStyle.Setters.Add(new Setter(TreeViewItem.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay }));
            itemStyle.Setters.Add(new Setter(VisibilityProperty, new Binding("IsVisible") { Converter = new BooleanToVisibilityConverter() }));

            var tree = new TreeView { ItemTemplate = itemTemplate, ItemContainerStyle = itemStyle };
            tree.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Nodes"));

            _infoBarText = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
            _infoBarClose = new Button { Content = "\u2715", Margin = new Thickness(4) };
            _infoBarClose.Click += (_, __) => _infoBar.Visibility = Visibility.Collapsed;
            DockPanel.SetDock(_infoBarClose, Dock.Right);
            _infoBar = new DockPanel { Visibility = Visibility.Collapsed };
            _infoBar.Children.Add(_infoBarClose);
            _infoBar.Children.Add(_infoBarText);
            DockPanel.SetDock(_infoBar, Dock.Top);

            var panel = new DockPanel();
            panel.Children.Add(_infoBar);
            panel.Children.Add(_searchControl);
            panel.Children.Add(tree);
            Content = panel;
        }

        /// <summary>
        /// Shows the message in a bar above the search box (one at a time; the close button, when
        /// the message asks for it, hides the bar).
        /// </summary>
        public int? ShowInfoBar(UiPath.Studio.Contracts.Desktop.InfoBarMessage message)
        {
            _infoBarText.Text = message.Message;
            _infoBarClose.Visibility = message.CloseButton ? Visibility.Visible : Visibility.Collapsed;
            _infoBar.Visibility = Visibility.Visible;
            if (message.Log)
            {
                System.Diagnostics.Trace.TraceInformation(message.Message);
            }

            return ++_infoBarMessageId;
        }

        public int? CurrentInfoBarMessageId => _infoBar.Visibility == Visibility.Visible ? _infoBarMessageId : null;

        public void CloseInfoBar(int? messageId = null)
        {
            if (messageId == null || messageId == _infoBarMessageId)
            {
                _infoBar.Visibility = Visibility.Collapsed;
            }
        }

        private int _infoBarMessageId;

        public void FocusSearchControl()
        {
            _searchControl.Focus();
            _searchControl.SelectAll();
        }
    }
}
