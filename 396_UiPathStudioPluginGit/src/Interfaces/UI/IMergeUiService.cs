/*
 * Declares an asynchronous merge of a named source branch within a Git session.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
    using System.Threading.Tasks;

    using Core;

    public interface IMergeUiService
    {
        Task Merge(IGitSession session, string sourceBranchName);
    }
}
