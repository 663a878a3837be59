/*
 * Flowchart step node holding one activity model and the name of the node that runs after it.
 */
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Models;

internal class FlowStepModel : ParameterModel, IFlowNodeModel
{
    public string Thought { get; set; } = "Empty Thought";
    public string Reference { get; set; } = "Empty";
    public ActivityModel Actions { get; set; }
    public string Next { get; set; }
    public string Type { get; set; } = SerializerUtils.GetClosedGenericTypeName(typeof(System.Activities.Statements.FlowStep));
}
