/*
 * Declares rebasing a session onto a reference and handling a rebase result, which yields a
 * nullable Boolean.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
    using System.Threading.Tasks;

    using Core;

    public interface IRebaseUiService
    {
        Task<bool?> HandleRebaseResult(IGitSession session, IRebaseOperationResult result);

        /// <summary>
        /// newReference is null when omitted.
        /// </summary>
        Task Rebase(IGitSession session, string newReference = null);
    }
}
