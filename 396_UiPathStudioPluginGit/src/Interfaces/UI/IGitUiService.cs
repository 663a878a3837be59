using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
	/// <summary>
	/// The Git provider's user interface: actions, dashboard buttons and status bar items.
	/// </summary>
	public interface IGitUiService : ISourceControlUiService
	{
	}
}
