/*
 * Asynchronously checks a session for an operation in progress and returns a bool.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
	public interface IAbortUiService
	{
		Task<bool> EnsureNoOperationInProgress(IGitSession session);
	}
}
