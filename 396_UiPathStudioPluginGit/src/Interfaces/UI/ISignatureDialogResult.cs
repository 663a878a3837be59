using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
	/// <summary>
	/// What the signature dialog hands back: the author's name and e-mail and whether it was
	/// accepted.
	/// </summary>
	public interface ISignatureDialogResult : IUserData, IDialogResult
	{
	}
}
