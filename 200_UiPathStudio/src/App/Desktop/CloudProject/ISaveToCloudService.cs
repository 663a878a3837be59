/*
 * Declares the commands a cloud-project save service exposes, plus an asynchronous save of a new
 * project to the cloud.
 */
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Desktop.CloudProject
{
    public interface ISaveToCloudService
    {
        IAsyncCommandBase SaveInCloudCommand { get; }
        IAsyncCommandBase MainSaveInCloudCommand { get; }
        TaskCommand CreateInCloudCommand { get; }
        TaskCommand OpenInBrowserCommand { get; }
        Command SaveCopyCommand { get; }
        TaskCommand GetLatestCommand { get; }

        Task SaveNewProjectToCloud();
    }
}
