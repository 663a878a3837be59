/*
 * Built-in terminal state for failure; IsState checks by type, not by name, so a plain state with
 * this name does not count.
 */
namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

internal sealed class FailedStateDefinition : StateDefinition
{
    public const string StateName = "Internal.ExecutionEngine.FailedState";
    public FailedStateDefinition() : base(StateName) { }

    public static bool IsState(StateDefinition nextStateStateDefinition)
    {
        return nextStateStateDefinition is FailedStateDefinition; 
    }
}
