using System.Activities;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Presentation;

/// <summary>
/// Turns a widget's current value into the text that an editor shows: a string as it is, an
/// argument or expression as its expression text (a literal as its value's text), anything else
/// through ToString. No value gives null.
/// </summary>
public static class ViewModelValueSerializer
{
    public static async Task<string> SerializeValue(IWidgetViewModel viewModel)
    {
        var value = await viewModel.GetValue();
        return value switch
        {
            null => null,
            string text => text,
            Argument argument => argument.Expression.GetExpressionString(),
            Activity expression => expression.GetExpressionString(),
            _ => value.ToString()
        };
    }
}
