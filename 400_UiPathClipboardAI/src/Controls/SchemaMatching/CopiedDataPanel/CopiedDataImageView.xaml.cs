/*
 * Handles input on a view of copied document pages. Clicking a page, or pressing Enter on it,
 * opens an image viewer through the SchemaMatchingViewModel. Hovering a bounded schema region
 * highlights the pills for that region's identifiers, and leaving it turns the same set off again.
 * Page handlers take the view model from the sender's DataContext. Hover handlers take it from
 * this control's DataContext, and take the region's BoundedSchemaItemViewModel from the sender.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.ViewModels;
using UiPath.ClipboardAI.ViewModels.CopiedData;

namespace UiPath.ClipboardAI.Controls.SchemaMatching.CopiedDataPanel
{
    internal partial class CopiedDataImageView : UserControl
    {
        public CopiedDataImageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Current rendered size of the items control; both values are 0 before the first layout
        /// pass.
        /// </summary>
        public Size ImageViewerAllocatedSize => new Size(RefItemsControl.ActualWidth,
            RefItemsControl.ActualHeight);

        private void OnPageItemsControlMouseUp(object sender, MouseButtonEventArgs e)
        {
            OnPageItemsControlEvent(sender);
        }

        private void OnPageItemsControlKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            OnPageItemsControlEvent(sender);
        }

        private void OnPageItemsControlEvent(object sender)
        {
            // Throws if the sender is not a FrameworkElement; a DataContext of another type just
            // ends the handler.
            var senderElement = (FrameworkElement)sender;
            var viewModel = senderElement.DataContext as SchemaMatchingViewModel;
            if (viewModel == null) return;
            // Returns when there is no schema document, no pages array or an empty one, so the
            // viewer never opens with nothing to show.
            if ((viewModel.SchemaDocumentViewModel?.Pages?.Length ?? 0) == 0) return;
            var imageViewerSourceProvider = new ImageViewerSourceProvider
            {
                ImagesSource = viewModel.SchemaDocumentViewModel,
                Owner = viewModel.Window,
                Parent = senderElement
            };
            viewModel.ShowImageViewer(imageViewerSourceProvider);
        }

        private void OnSchemaElementBoundsMouseEnter(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            if (DataContext is not SchemaMatchingViewModel viewModel) return;
            if (((FrameworkElement)sender).DataContext is not BoundedSchemaItemViewModel
                boundedSchemaItemViewModel)
                return;
            ISet<string> schemaElementIdentifiers =
                boundedSchemaItemViewModel.GetSchemaElementIdentifiers();
            viewModel.HighlightPillsWithSource(schemaElementIdentifiers, true);
        }

        private void OnSchemaElementBoundsMouseLeave(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            UnhighlightPills(sender);
        }

        private void UnhighlightPills(object sender)
        {
            if (DataContext is not SchemaMatchingViewModel viewModel) return;
            if (((FrameworkElement)sender).DataContext is not BoundedSchemaItemViewModel
                boundedSchemaItemViewModel)
                return;
            ISet<string> schemaElementIdentifiers =
                boundedSchemaItemViewModel.GetSchemaElementIdentifiers();
            viewModel.HighlightPillsWithSource(schemaElementIdentifiers, false);
        }
    }
}
