using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	/// <summary>
	/// What the commit dialog hands back: the commit's arguments and whether it was accepted.
	/// </summary>
	public interface ICommitDialogResult : ICommitArgs, IDialogResult
	{
	}
}
