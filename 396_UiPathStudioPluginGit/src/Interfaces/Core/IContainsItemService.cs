/*
 * Checks whether a path is contained in a session's repository, with synchronous and asynchronous
 * forms.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IContainsItemService
	{
		bool ContainsItem(IGitSession session, string path);
		Task<bool> ContainsItemAsync(IGitSession session, string path);
	}
}
