/*
 * Asynchronously undoes an array of changed items within a session and returns an IUndoResult.
 */
using System.Threading.Tasks;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IUndoService
	{
		Task<IUndoResult> UndoAsync(IGitSession session, IChange[] changedItems);
	}
}
