/*
 * The two expression languages; VisualBasic is listed first, so it is the default value.
 */
namespace UiPath.LanguageModel.Workflow.Models;

public enum AutopilotExpressionLanguage
{
    VisualBasic,
    CSharp
}
