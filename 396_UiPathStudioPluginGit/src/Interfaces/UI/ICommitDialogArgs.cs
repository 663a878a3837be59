/*
 * Commit dialog arguments that join four shared contracts. They add a merge-in-progress flag and
 * the previous commit message, and both can be set.
 */
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Models;
using UiPath.Studio.SourceControl.Shared.Models;

namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
	public interface ICommitDialogArgs : ICheckInDialogArgs, IChangesDialogArgs, ICommitMessage, ICommitTitle
	{
		bool IsInMerge { get; set; }
		string PreviousCommitMessage { get; set; }
	}
}
