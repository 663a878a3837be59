/*
 * Declares an internal sealed type whose only member is an empty constructor.
 */
namespace UiPath.Studio.Plugin.Workflow.Debugger.Expressions.Services;

internal sealed class EvaluateJobsProcessor
{
    public EvaluateJobsProcessor()
    {
    }
}
