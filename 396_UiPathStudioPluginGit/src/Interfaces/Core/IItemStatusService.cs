/*
 * Item status lookups. The session-based sync and async forms return a nullable Status, while the
 * core form takes a working directory and returns a Status that is not nullable. Options default
 * to null, and the working folder can be set.
 */
using System.Threading.Tasks;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IItemStatusService
	{
		string WorkingFolder { get; set; }
		Status? GetItemStatus(IGitSession session, string path, IGetStatusOptions options = null);
		Task<Status?> GetItemStatusAsync(IGitSession session, string path, IGetStatusOptions options = null);
		Status GetItemStatusCore(string workingDirectory, string path, IGetStatusOptions options = null);
	}
}
