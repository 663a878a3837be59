/*
 * Declares a service that builds a repositories control and manages remotes for a Git session,
 * returning a string asynchronously.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
    using System.Threading.Tasks;

    using Core;

    using Studio.Contracts.Desktop;

    public interface IManageRemotesService
    {
        ActionControlDescription CreateManageRepositoriesControl();

        Task<string> ManageRemoteAsync(IGitSession session);
    }
}
