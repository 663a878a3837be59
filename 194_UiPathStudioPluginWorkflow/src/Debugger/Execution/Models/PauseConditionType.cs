/*
 * Enumerates the pause conditions that are passed to the break evaluator's SetPauseCondition.
 */
namespace UiPath.Studio.Plugin.Workflow.Debugger.Execution.Models
{
    internal enum PauseConditionType
    {
        OnNone,
        OnAny,
        OnActivityChanged,
        OnActivityChangedIgnoreChildren,
    }
}
