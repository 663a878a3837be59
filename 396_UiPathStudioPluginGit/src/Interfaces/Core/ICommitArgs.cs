/*
 * Commit arguments that combine the check-in, change-selection and message contracts with amend
 * and push-after-commit flags.
 */
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface ICommitArgs : ICheckInArgs, IChangesSelection, ICommitMessage
	{
		bool AmendPreviousCommit { get; }
		
		bool PushChanges { get; }
	}
}
