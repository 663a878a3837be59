/*
 * Extension helpers that read the current match from an execution context. One builds a
 * value-matching request from the source element's value and a caller-supplied option list,
 * labelled with display names. The others read click-point and framework data from the target
 * element, but only when its raw element is an IRawUiNodeElement.
 */
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Execution.Engine.Contracts;

internal static class ExecutionContextExtensions
{
    public static ValueMatchingRequest CreateValueMatchingRequest(this IExecutionContext context, string[] items)
    {
        return new ValueMatchingRequest
        {
            Value = context.Matching.SourceElement.Value,
            ValueLabel = context.Matching.SourceElement?.GetDisplayName(),
            Options = items,
            OptionsLabel = context.Matching.TargetElement?.GetDisplayName()
        };
    }

    public static bool TryGetClickPointInfo(this IExecutionContext context, out ClickPointInfo? clickPointInfo)
    {
        // Stays null when there is no match, no target, or the raw element is not a UI node, and
        // the returned bool mirrors that.
        clickPointInfo = (context.Matching?.TargetElement?.RawElement as IRawUiNodeElement)?.ClickPointInfo;
        return clickPointInfo != null;
    }
    
    public static DOMFrameworkType GetFrameworkType(this IExecutionContext context)
    {
        // Falls back to None instead of null, so callers can branch on it directly.
        return (context.Matching?.TargetElement?.RawElement as IRawUiNodeElement)?.FrameworkType ?? DOMFrameworkType.None;
    }
    
    public static bool TryGetFrameworkInfo<T>(this IExecutionContext context, out T? frameworkInfo)  where T : class, IDOMFrameworkInfo
    {
        // Also null when framework info exists but is of a different type than T.
        frameworkInfo = (context.Matching?.TargetElement?.RawElement as IRawUiNodeElement)?.FrameworkInfo as T;
        return frameworkInfo != null;
    }
}
