/*
 * Asynchronously tries to infer a type for an activity model; the Type result is nullable.
 */
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

internal interface IActivityTypeInferrer
{
    Task<Type?> TryInferTypeAsync(ActivityModel model, WorkflowGeneratorContext context);
}
