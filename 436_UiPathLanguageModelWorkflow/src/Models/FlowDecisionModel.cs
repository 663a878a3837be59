/*
 * Flowchart decision node: a condition expression chooses between two branches, each with a label
 * and a next-node name.
 */
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Models;

internal class FlowDecisionModel : ParameterModel, IFlowNodeModel
{
    public string Thought { get; set; } = "Empty Thought";
    public string Reference { get; set; } = "Empty";
    public ExpressionModel Condition { get; set; }
    public string TrueLabel { get; set; }
    public string TrueNext { get; set; }
    public string FalseLabel { get; set; }
    public string FalseNext { get; set; }
    /// <summary>
    /// The type name defaults to the closed generic name of the workflow FlowDecision activity.
    /// </summary>
    public string Type { get; set; } = SerializerUtils.GetClosedGenericTypeName(typeof(System.Activities.Statements.FlowDecision));
}
