/*
 * Resources panel view model contract with folder selection, an async refresh command, and a
 * drag-start event raised through OnDragStarted.
 */
using System;
using System.Windows;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Orchestrator.Folders.ViewModels;

namespace UiPath.Studio.Orchestrator.Cloud.ViewModels
{
    public interface ICloudViewModel : IFolderSelectorViewModel
    {
        TaskCommand RefreshCommand { get; }

        event EventHandler<IDataObject> DragStarted;

        void OnDragStarted(IDataObject dataObject);
    }
}
