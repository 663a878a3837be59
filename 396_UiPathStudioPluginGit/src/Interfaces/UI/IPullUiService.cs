/*
 * Declares the pull action in three forms: a TaskCommand, a Studio action control, and a direct
 * asynchronous pull for a session that yields a Boolean.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
    using System.Threading.Tasks;

    using App.Desktop.MVVM.Commands;

    using Core;

    using Studio.Contracts.Desktop;

    public interface IPullUiService
    {
        TaskCommand PullCommand { get; }

        ActionControlDescription CreatePullControl();

        Task<bool> PullAsync(IGitSession session);
    }
}
