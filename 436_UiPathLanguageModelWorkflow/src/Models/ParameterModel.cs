/*
 * Defines the leaf and list node kinds of the text model, all under the empty ParameterModel
 * interface: a string literal, an expression carrying a __type string, and a list of nodes.
 */
using System.Collections.Generic;
using UiPath.LanguageModel.Workflow.Interfaces;

namespace UiPath.LanguageModel.Workflow.Models;

public class StringLiteralModel : ParameterModel, IValueParameterModel
{
    /// <summary>
    /// Value starts as the text Empty rather than null, just as in ExpressionModel.
    /// </summary>
    public string Value { get; set; } = "Empty";

    public override string ToString()
    {
        return Value;
    }
}

public class ExpressionModel : ParameterModel, IValueParameterModel
{
    public string Value { get; set; } = "Empty";
    public string __type { get; set; }
}

public class ParameterListParamModel : ParameterModel
{
    public IEnumerable<ParameterModel> Values { get; set; } = new List<ParameterModel>();

    public static ParameterListParamModel From(params ParameterModel[] values)
    {
        // The values are copied into a new list, so later edits to the passed array do not reach
        // the model.
        var paramList = new List<ParameterModel>();
        foreach (ParameterModel value in values)
        {
            paramList.Add(value);
        }

        return new ParameterListParamModel() { Values = paramList };
    }
}

/// <summary>
/// A node of a workflow's text model: an activity, an object, a list, a literal or an expression.
/// </summary>
public interface ParameterModel
{
}
