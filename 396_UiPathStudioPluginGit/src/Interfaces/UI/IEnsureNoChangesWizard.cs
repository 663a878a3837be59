/*
 * Asynchronously ensures a session has no changes and returns a bool.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
	public interface IEnsureNoChangesWizard
	{
		Task<bool> EnsureNoChanges(IGitSession session);
	}
}
