/*
 * Built-in terminal state for success, created in every ExecutionDefinition; IsState matches by
 * type rather than by name.
 */
using Newtonsoft.Json;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

internal sealed class SuccessStateDefinition : StateDefinition
{
    public const string StateName = "Internal.ExecutionEngine.SuccessState";

    public SuccessStateDefinition() : base(StateName)
    {
    }

    public static bool IsState(StateDefinition nextStateStateDefinition)
    {
        return nextStateStateDefinition is SuccessStateDefinition;
    }
}
