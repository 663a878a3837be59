/*
 * String keys naming the states, state transitions and flow steps sections.
 */
namespace UiPath.LanguageModel.Workflow.Utils;

internal static class Constants
{
    public const string StatesKey = "states";
    public const string StateTransitionsKey = "transitions";
    public const string FlowStepsKey = "steps";
}
