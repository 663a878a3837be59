/*
 * Asynchronously ensures a session has an active branch and returns a bool.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
	public interface IEnsureActiveBranchWizard
	{
		Task<bool> EnsureHasActiveBranch(IGitSession session);
	}
}
