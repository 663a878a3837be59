using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
	///<summary> Gets notified by UI events and calls CommitService </summary>
	public interface ICommitUiService
	{
		///<summary> Gather arguments from user through dialog, then commits the changes. </summary>
		Task<IUiCommitCoreResult> CommitAsync(IGitSession session, ICheckInCommandArgs checkInArgs = null);

		/// <summary>
		/// Tells whether the commit command is available for the given arguments.
		/// </summary>
		bool CommitCommandCanExecute(ICheckInCommandArgs commandArgs);

		/// <summary>
		/// Runs the commit command with the given command arguments.
		/// </summary>
		Task CommitCommandExecuteAsync(ICheckInCommandArgs commandArgs);

		/// <summary>
		/// Builds the UI control that triggers a commit.
		/// </summary>
		ActionControlDescription CreateCommitControl(ICheckInCommandArgs args);
	}
}
