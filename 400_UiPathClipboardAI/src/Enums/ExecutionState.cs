/*
 * Nine execution states, with Idle first, as exposed by IExecutionManager.State.
 */
namespace UiPath.ClipboardAI.Enums;
internal enum ExecutionState
{
    Idle,
    Executing,
    Matching,
    Previewing,
    Paused,
    Blocked,
    Recovering,
    LookingForDynamicFields,
    WrappingUp,
}
