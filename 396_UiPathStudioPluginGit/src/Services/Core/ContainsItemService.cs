/*
 * Answers whether a path is included in the repository, in blocking and asynchronous forms. It
 * queries the session's item status service with cached staging data allowed and checks the status
 * with IsIncluded.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Extensions;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class ContainsItemService : IContainsItemService
    {
        public bool ContainsItem(IGitSession session, string path)
        {
            return session.ItemStatusService.GetItemStatus(session, path, new GetStatusOptions { CanUseCacheStaging = true }).IsIncluded();
        }

        public async Task<bool> ContainsItemAsync(IGitSession session, string path)
        {
            return (await session.ItemStatusService.GetItemStatusAsync(session, path, new GetStatusOptions { CanUseCacheStaging = true })).IsIncluded();
        }
    }
}
