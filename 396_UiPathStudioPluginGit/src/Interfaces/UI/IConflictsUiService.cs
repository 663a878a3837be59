/*
 * Asynchronously handles conflicts within a Git session.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
	public interface IConflictsUiService
	{
		Task SolveConflicts(IGitSession session);
	}
}
