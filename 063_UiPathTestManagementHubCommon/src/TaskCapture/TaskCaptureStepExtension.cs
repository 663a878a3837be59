/*
 * Pulls plain-text title and description from a step's StepTitle and StepDescription variables.
 * Each value is URL-unescaped, its HTML is converted to text, and line breaks at both ends are
 * trimmed.
 */
using UiPath.TestManagementHub.Common.Helper;

namespace UiPath.TestManagementHub.Common.TaskCapture;

public static class TaskCaptureStepExtension
{
    private const string StepTitle = "StepTitle";
    private const string StepDescription = "StepDescription";

    public static (string Title, string Description) ExtractStepDetails(this TaskCaptureStep singleStep)
    {
        // A null step or a null variable list gives two empty strings; a missing or blank variable
        // also gives an empty string.
        if (singleStep?.Variables == null)
            return (string.Empty, string.Empty);

        // ToDictionary throws if two variables share a name or if a name is null.
        var variables = singleStep.Variables.ToDictionary(y => y.Name, y => y.Value);
        return (
            ExtractTextFromHtml(variables.GetValueOrDefault(StepTitle)),
            ExtractTextFromHtml(variables.GetValueOrDefault(StepDescription))
        );
    }

    private static string ExtractTextFromHtml(string html) =>
        string.IsNullOrWhiteSpace(html)
            ? string.Empty
            : HtmlHelper.ConvertToPlainText(Uri.UnescapeDataString(html)).Trim('\r', '\n');
}
