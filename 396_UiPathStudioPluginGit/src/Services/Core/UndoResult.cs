/*
 * Undo-specific result type; it adds nothing to OperationResult beyond implementing IUndoResult.
 */
namespace UiPath.Studio.Plugin.Git.Services.Core
{
    using Interfaces.Core;

    public class UndoResult : OperationResult, IUndoResult
    {
    }
}
