/*
 * Commit outcome; all its state and behavior come from OperationResult.
 */
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class CommitResult : OperationResult, ICommitResult
    {
    }
}
