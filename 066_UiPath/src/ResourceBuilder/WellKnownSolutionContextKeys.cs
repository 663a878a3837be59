/*
 * Holds shared constant key names for solution context entries.
 */
namespace UiPath.ResourceBuilder;

public static class WellKnownSolutionContextKeys
{
    public const string SolutionKey = "__solution_key__";
}
