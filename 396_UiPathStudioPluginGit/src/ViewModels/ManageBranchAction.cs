/*
 * Lists the actions that can be applied to a managed branch.
 */
namespace UiPath.Studio.Plugin.Git.ViewModels
{
    public enum ManageBranchAction
    {
        /// <summary>
        /// As the first member, None is the enum's default (zero) value.
        /// </summary>
        None,
        Checkout,
        Merge,
        Rebase
    }
}
