/*
 * Fluent builder contract for a GenerateExpressionRequest. Each With method takes one input
 * (global variables, expression language, model item or prompt) and returns the builder so calls
 * can be chained, and Build produces the request.
 */
using System.Activities.Presentation.Model;
using UiPath.Project;
using UiPath.Studio.JitAssemblyCompiler.GlobalVariables;
using UiPath.Studio.Workflow.Shared.GlobalVariables;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionPrompt.Services;

public interface IGenerateExpressionRequestBuilder
{
    IGenerateExpressionRequestBuilder WithGlobalVariables(List<GlobalVariableDefinition> globalVariables);

    IGenerateExpressionRequestBuilder WithExpressionLanguage(ExpressionLanguage expressionLanguage);

    IGenerateExpressionRequestBuilder WithModelItem(ModelItem modelItem);

    IGenerateExpressionRequestBuilder WithPrompt(string prompt);

    GenerateExpressionRequest Build();
}
