/*
 * Handles the changes view: when loaded it gives its tree control to the dialog view model as info
 * bar, shows the model and refreshes the tree. Double clicks and show-changes clicks become a
 * request to the data context to handle the clicked tree node. Double clicks that land on a button
 * are ignored so the button keeps its own action. The clicked source is resolved up through
 * content elements to a framework element before its data context is read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.Extensions;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.State;
using UiPath.Studio.SourceControl.Shared.ViewModels;
using UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree;

namespace UiPath.Studio.SourceControl.Shared.Views
{
    /// <summary>
    /// Interaction logic for ChangesControl.xaml
    /// </summary>
    public partial class ChangesControl : UserControl
    {
        public ChangesControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Does nothing unless the data context is a changes tree client and the element's data
        /// context is a tree node; a null element is allowed.
        /// </summary>
        private void HandleDoubleCLick(FrameworkElement element)
        {
            if (!(DataContext is IChangesTreeViewModelClient client))
            {
                return;
            }

            if (element?.DataContext is TreeNodeViewModel<IChangeTreeNode> node)
            {
                client.HandleItemDoubleClick(node);
            }
        }

        private static bool IsButton(FrameworkElement element)
        {
            // Matches a button itself or an element for which GetParent finds a ButtonBase.
            return element is ButtonBase || element.GetParent<ButtonBase>() != null;
        }

        private static FrameworkElement ResolveFrameworkElement(MouseButtonEventArgs e)
        {
            // Text-level sources are content elements rather than framework elements, so their
            // Parent chain is walked up; the result is null if the first non-content parent is not
            // a framework element.
            if (!(e.OriginalSource is FrameworkElement source))
            {
                var parent = e.OriginalSource;
                while (parent is FrameworkContentElement contentElement)
                {
                    parent = contentElement.Parent;
                }
                source = parent as FrameworkElement;
            }

            return source;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Any other data context leaves the view untouched.
            if (!(DataContext is ChangesDialogViewModel model))
            {
                return;
            }

            model.Infobar = treeObjects;
            model.OnShown();

            model.Tree.Refresh();
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only left-button double clicks are handled.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var source = ResolveFrameworkElement(e);
            if (source != null && IsButton(source))
            {
                return;
            }

            HandleDoubleCLick(source);
        }

        private void OnShowChangesClick(object sender, RoutedEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            HandleDoubleCLick(element);
        }
    }
}
