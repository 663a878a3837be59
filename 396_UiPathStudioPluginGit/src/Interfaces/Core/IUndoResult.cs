namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	/// <summary>
	/// Result of an undo: the paths checked out again.
	/// </summary>
	public interface IUndoResult : IOperationResult
	{
	}
}
