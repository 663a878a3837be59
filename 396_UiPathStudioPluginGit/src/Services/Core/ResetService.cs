/*
 * Hard-resets the repository to its current HEAD, discarding staged and working-tree changes to
 * tracked files.
 */
namespace UiPath.Studio.Plugin.Git.Services.Core
{
    using Interfaces.Core;

    using LibGit2Sharp;

    public class ResetService : IResetService
    {
        public void Reset(IRepository repository)
        {
            // --hard option
            repository.Reset(ResetMode.Hard);
        }
    }
}
