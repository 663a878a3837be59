/*
 * A parameter holding an ordered sequence of other parameter models, used for list-valued
 * properties.
 */
namespace UiPath.LanguageModel.Workflow.Models;

public class ParameterListModel : ParameterModel
{
    /// <summary>
    /// Copies the params array into a new list, keeping the original order.
    /// </summary>
    public static ParameterListModel From(params ParameterModel[] values)
    {
        var list = new List<ParameterModel>();

        foreach (var value in values)
        {
            list.Add(value);
        }

        return new ParameterListModel() { Values = list };
    }
    public IEnumerable<ParameterModel> Values { get; set; } = Array.Empty<ParameterModel>();
    public override string ToString()
    {
        // Joins the items with ", " and writes null items as "null", so [a, null] becomes "a,
        // null".
        return string.Join(", ", this.Values.Select(v => v?.ToString() ?? "null"));
    }
}
