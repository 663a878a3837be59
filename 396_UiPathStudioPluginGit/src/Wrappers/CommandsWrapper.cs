using LibGit2Sharp;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Wrappers
{
    /// <summary>
    /// Hands each call on to LibGit2Sharp's static commands.
    /// </summary>
    public class CommandsWrapper : ICommandsWrapper
    {
        public Branch Checkout(IRepository repository, Branch branch, CheckoutOptions options) => Commands.Checkout(repository, branch, options);

        public MergeResult Pull(IRepository repository, Signature merger, PullOptions options) => Commands.Pull((Repository)repository, merger, options);

        public void Stage(IRepository repository, string path) => Commands.Stage(repository, path);

        public void Unstage(IRepository repository, string path) => Commands.Unstage(repository, path);
    }
}
