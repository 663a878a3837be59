/*
 * Flowchart switch node: an expression's value is matched against string-literal case keys, each
 * mapped to a next-node name.
 */
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Models;

internal class FlowSwitchModel : ParameterModel, IFlowNodeModel
{
    public string Thought { get; set; } = "Empty Thought";
    public string Reference { get; set; } = "Empty";
    public ExpressionModel Expression { get; set; }
    public IDictionary<StringLiteralModel, string> Cases { get; set; } = new Dictionary<StringLiteralModel, string>();
    public string DefaultNext { get; set; }
    /// <summary>
    /// The default name is built from the open FlowSwitch&lt;&gt; type, because the type argument
    /// is not known here.
    /// </summary>
    public string Type { get; set; } = SerializerUtils.GetClosedGenericTypeName(typeof(System.Activities.Statements.FlowSwitch<>));
}
