/*
 * Contract for generating an expression in a given language from a prompt for a model item, with
 * an availability check and an event raised when availability changes.
 */
using System.Activities.Presentation.Model;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionPrompt.Services;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor;

public interface IGenerateExpressionService
{
    event EventHandler<EventArgs> AvailabilityChanged;
    bool IsAvailable();
    Task<GenerateExpressionResult> GenerateExpression(ExpressionLanguage expressionLanguage, ModelItem modelItem, string prompt, CancellationToken cancellationToken = default);
}
