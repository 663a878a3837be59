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

            var panel = new DockPanel();
            panel.Children.Add(_searchControl);
            panel.Children.Add(tree);
            Content = panel;
        }

        public void FocusSearchControl()
        {
            _searchControl.Focus();
            _searchControl.SelectAll();
        }
    }
}
