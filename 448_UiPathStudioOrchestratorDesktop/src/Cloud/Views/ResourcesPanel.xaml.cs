/*
 * Supplies drag-and-drop and copy behavior for the resources tree. ResourcesTreeItemAdapter
 * inspects the first dragged item and stores data in the drag data object under keys specific to
 * its type. For entities that data is a list of entity names. For queues, assets and processes it
 * is a serialized name or key plus folder path. When a drag is allowed, the adapter notifies the
 * tree's ICloudViewModel. The ResourcesPanel code-behind handles copy commands from the tree and
 * its context menu, putting the selected leaf's name on the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Grids;
using UiPath.Studio.App.Desktop.Controls;
using UiPath.Studio.App.Desktop.Wrappers;
using UiPath.Studio.Orchestrator.Desktop.Cloud.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Common.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Entities.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Folders.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Helpers;

namespace UiPath.Studio.Orchestrator.Desktop.Cloud.Views
{
    public sealed class ResourcesTreeItemAdapter : TreeListBoxItemAdapter
    {
        /// <summary>
        /// Holds a string array of entity names: the store node sets an empty array, while a single
        /// entity sets a one-element array with its name.
        /// </summary>
        private const string EntityNamesDragKey = "EntityNamesDragKey";
        /// <summary>
        /// Holds the name of whichever resource key below carries the payload, so a reader can look
        /// up that key first and then fetch the matching data.
        /// </summary>
        private const string DataIdDragKey = "DataIdDragKey";
        private const string QueueDragKey = "3c1ba64e-b67e-45de-870d-42dc043690bd";
        private const string AssetDragKey = "dcc8c11e-9e8d-4b78-8d9b-c9b477bbea9e";
        private const string ProcessDragKey = "c5afccd8-848d-47ab-b7ab-70dfda06afef";

        public override DragDropEffects InitializeDataObject(TreeListBox sourceControl, IDataObject dataObject, IEnumerable<object> items)
        {
            // Copy and Link are offered for every recognized item, and the default branch resets
            // this to None.
            var effects = DragDropEffects.Copy | DragDropEffects.Link;
            // Only the first item is inspected, so a multi-item drag carries the first item's
            // data. On an empty sequence FirstOrDefault yields null, which matches no case and
            // lands in default.
            switch (items.FirstOrDefault())
            {
                case EntitiesStoreViewModel _:
                    dataObject.SetData(EntityNamesDragKey, Array.Empty<string>());
                    break;
                case EntityNodeViewModel entity:
                    dataObject.SetData(EntityNamesDragKey, new[] { entity.Model.Name });
                    break;
                case QueueResourceViewModel queue:
                    dataObject.SetData(DataIdDragKey, QueueDragKey);
                    dataObject.SetData(QueueDragKey, OrchestratorResourceHelpers.SerializeResourceData(queue.Name, queue.FolderPath));
                    break;
                case AssetResourceViewModel asset:
                    dataObject.SetData(DataIdDragKey, AssetDragKey);
                    dataObject.SetData(AssetDragKey, OrchestratorResourceHelpers.SerializeResourceData(asset.Name, asset.FolderPath));
                    break;
                case ProcessResourceViewModel process:
                    dataObject.SetData(DataIdDragKey, ProcessDragKey);
                    // Processes are serialized by ProcessKey rather than by display Name, unlike
                    // queues and assets.
                    dataObject.SetData(ProcessDragKey, OrchestratorResourceHelpers.SerializeResourceData(process.ProcessKey, process.FolderPath));
                    break;
                default:
                    effects = DragDropEffects.None;
                    break;
            }

            // The view model is told about the drag only when data was set. If the tree's
            // DataContext is not an ICloudViewModel, the cast yields null and the call is skipped.
            if (effects != DragDropEffects.None)
            {
                (sourceControl.DataContext as ICloudViewModel)?.OnDragStarted(dataObject);
            }

            return effects;
        }
    }
}
namespace UiPath.Studio.Orchestrator.Desktop.Cloud.Views
{
    /// <summary>
    /// ResourcesPanel.xaml interaction logic
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class ResourcesPanel
    {
        public ResourcesPanel()
        {
            LazyInitializeComponent.Initialize(this, null, null);
        }

        private void TreeListViewCopyCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var treeListView = sender as TreeListView;
            // A sender that is not a TreeListView, or a selected item that is not a leaf, gives
            // null, which CopyResourceToClipboard ignores.
            var selectedItem = treeListView?.SelectedItem as ITreeLeafViewModel;
            CopyResourceToClipboard(selectedItem);
        }

        private void MenuItemCopyCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var menuItem = sender as System.Windows.Controls.MenuItem;
            // The sender must be a MenuItem, because menuItem is dereferenced directly. A
            // DataContext that is not a leaf passes null, which is ignored.
            CopyResourceToClipboard(menuItem.DataContext as ITreeLeafViewModel);
        }

        private void CopyCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy is always reported as available. Executing it with nothing usable selected is a
            // no-op because of the guard in CopyResourceToClipboard.
            e.CanExecute = true;
        }

        private void CopyResourceToClipboard(ITreeLeafViewModel resource)
        {
            // A null resource, or a leaf with a null or empty Name, leaves the clipboard
            // untouched.
            if (string.IsNullOrEmpty(resource?.Name))
                return;

            RetriableClipboard.SetText(resource.Name);
        }
    }
}
