/*
 * Clone dialog result: checkout directory, a settable repository URI and a use-credentials flag,
 * plus the dialog result and login.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
	public interface ICloneDialogResult: IDialogResult, IHasLogin
	{
		string CheckOutDir { get; }
		
		string RepositoryUri { get; set; }
		
		bool UseCredentials { get; }
	}
}
