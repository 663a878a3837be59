/*
 * Reasons passed to IExecutionCallback.Pause; Unknown is the zero default.
 */
namespace UiPath.Semantic.Activities.Enums;

internal enum PauseReason
{
    Unknown,
    UserRequest,
    SaveLineItemError,
    CreateLine
}
