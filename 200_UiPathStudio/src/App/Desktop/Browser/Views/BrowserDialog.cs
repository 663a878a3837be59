using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using UiPath.Studio.App.Desktop.Browser.ViewModels;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.App.Desktop.Browser.Views
{
    /// <summary>
    /// The browser dialog: the folder tree of a <see cref="BrowserDialogViewModel"/> with OK and
    /// Cancel buttons bound to its commands.
    /// </summary>
    public class BrowserDialog : BaseWindow
    {
        public BrowserDialog()
        {
            Width = 480;
            Height = 520;
            SetBinding(TitleProperty, new Binding(nameof(BrowserDialogViewModel.Title)));

            var itemTemplate = new HierarchicalDataTemplate { ItemsSource = new Binding("Children") };
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("DisplayName"));
            itemTemplate.VisualTree = text;

            var tree = new TreeView { ItemTemplate = itemTemplate };
            tree.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Browser.Folders"));
            tree.SelectedItemChanged += (_, e) =>
            {
                if (DataContext is BrowserDialogViewModel vm)
                {
                    vm.Browser.SelectedItem = e.NewValue as TreeNodeViewModel<Models.FolderItem>;
                }
            };

            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 80, Margin = new Thickness(4) };
            ok.SetBinding(Button.CommandProperty, new Binding(nameof(BrowserDialogViewModel.OkCommand)));
            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 80, Margin = new Thickness(4) };
            cancel.SetBinding(Button.CommandProperty, new Binding(nameof(BrowserDialogViewModel.CancelCommand)));
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(tree);
            Content = panel;
        }
    }
}
