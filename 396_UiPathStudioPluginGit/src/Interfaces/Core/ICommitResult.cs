namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	/// <summary>
	/// Result of a commit: the paths it committed.
	/// </summary>
	public interface ICommitResult : IOperationResult
	{
	}
}
