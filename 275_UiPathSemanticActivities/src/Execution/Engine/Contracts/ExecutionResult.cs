/*
 * Outcome of one run: a success flag, the elapsed time, and two never-null string lists that
 * callers append to.
 */
namespace UiPath.Semantic.Activities.Execution.Engine.Contracts;

internal class ExecutionResult
{
    public bool IsSuccessful { get; set; }

    public List<string> Path { get; } = new List<string>();

    public List<string> Trace { get; } = new List<string>();

    public TimeSpan Duration { get; set; }
}
