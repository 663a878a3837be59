/*
 * Contract for the cloud resources view model: a folder selector that adds a refresh command, a
 * drag-start event, and OnDragStarted, which takes the dragged data object.
 */
using System.Windows;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Orchestrator.Desktop.Folders.ViewModels;
using IFolderSelectorViewModel = UiPath.Studio.Orchestrator.Folders.ViewModels.IFolderSelectorViewModel;

namespace UiPath.Studio.Orchestrator.Desktop.Cloud.ViewModels
{
    public interface ICloudViewModel : IFolderSelectorViewModel
    {
        TaskCommand RefreshCommand { get; }

        event System.EventHandler<IDataObject> DragStarted;

        void OnDragStarted(IDataObject dataObject);
    }
}
