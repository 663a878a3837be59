/*
 * View model contract exposing an async command that takes the folder resource to select.
 */
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Orchestrator.Folders.Models;

namespace UiPath.Studio.Orchestrator.Folders.ViewModels
{
    public interface IFolderSelectorViewModel
    {
        TaskCommand<FolderResource> SelectFolderCommand { get; }
    }
}
