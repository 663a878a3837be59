/*
 * Exposes get-latest in three forms: a TaskCommand that takes a path string, an async call by
 * path, and a control builder for each file.
 */
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public interface IGetLatestUiService
    {
        TaskCommand<string> GetLatestVersionCommand { get; }

        ActionControlDescription CreateGetLatestControl(string file);

        Task GetLatestAsync(string path);
    }
}
