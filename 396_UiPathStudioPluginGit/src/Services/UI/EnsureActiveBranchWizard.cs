/*
 * Stops callers from going on with a Git operation while HEAD is detached.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Plugin.Git.LocalizationResources;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class EnsureActiveBranchWizard : IEnsureActiveBranchWizard
    {
        private readonly IMessageBoxService _messageBoxService;

        public EnsureActiveBranchWizard(IMessageBoxService messageBoxService)
        {
            _messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Shows an error and returns false when HEAD points at a commit rather than a branch;
        /// otherwise returns true. Stopping on false is up to the caller.
        /// </summary>
        public async Task<bool> EnsureHasActiveBranch(IGitSession session)
        {
            if (await session.ExecuteAsync(r => r.Info.IsHeadDetached))
            {
                _messageBoxService.ShowError(Resources.NoActiveBranch);
                return false;
            }

            return true;
        }
    }
}
