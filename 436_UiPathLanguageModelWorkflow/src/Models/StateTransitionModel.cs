/*
 * A state-machine transition from a source to a destination state, guarded by a condition and
 * optional actions.
 */
namespace UiPath.LanguageModel.Workflow.Models;

public class StateTransitionModel : ParameterModel
{
    public string Thought { get; set; } = "Empty Thought";
    public string Source { get; set; } = "Empty";
    public string Destination { get; set; } = "Empty";
    public ExpressionModel Condition { get; set; }
    public ActivityModel PreCheckAction { get; set; }
    public ActivityModel OnConditionSatisfiedAction { get; set; }
}
