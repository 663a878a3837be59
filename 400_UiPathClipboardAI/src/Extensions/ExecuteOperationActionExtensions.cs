/*
 * Treats the four copy actions (plain, always, background and background-always) as copies; every
 * other ExecuteOperationAction value gives false.
 */
using UiPath.Semantic.Activities.Enums;

namespace UiPath.ClipboardAI.Extensions;

internal static class ExecuteOperationActionExtensions
{
    public static bool IsCopy(this ExecuteOperationAction action)
    {
        return action is ExecuteOperationAction.Copy or ExecuteOperationAction.AlwaysCopy or ExecuteOperationAction.BackgroundCopy or ExecuteOperationAction.BackgroundAlwaysCopy;
    }
}
