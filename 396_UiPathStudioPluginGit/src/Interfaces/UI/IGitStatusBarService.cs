using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
	/// <summary>
	/// The Git status bar items (unpushed commits, changes, working directory, branches).
	/// </summary>
	public interface IGitStatusBarService : ISourceControlStatusBarService
	{
	}
}
