/*
 * Carries the outcome of building an activity definition: a success flag, the definition text,
 * extra type definitions and namespaces. Because the constructor is internal, results are made
 * through the two factory methods.
 */
using System.Collections.Generic;

namespace UiPath.LanguageModel.Workflow.Models;

public class ActivityDefinitionBuildResult
{
    internal ActivityDefinitionBuildResult(
        bool success,
        string activityDefinition,
        string additionalTypeDefinitions,
        IReadOnlyCollection<string> namespaces)
    {
        Success = success;
        ActivityDefinition = activityDefinition;
        AdditionalTypeDefinitions = additionalTypeDefinitions;
        Namespaces = namespaces;
    }

    public bool Success { get; set; }
    public string ActivityDefinition { get; set; }
    public string AdditionalTypeDefinitions { get; set; }
    public IReadOnlyCollection<string> Namespaces { get; set; }

    public static ActivityDefinitionBuildResult FailureResult()
    {
        // A failure has an empty definition but null type definitions and namespaces, so callers
        // should check Success before reading them.
        return new ActivityDefinitionBuildResult(false, string.Empty, null, null);
    }

    public static ActivityDefinitionBuildResult SuccessResult(
        string activityDefinition,
        string additionalTypeDefinitions,
        IReadOnlyCollection<string> namespaces)
    {
        return new ActivityDefinitionBuildResult(true, activityDefinition, additionalTypeDefinitions, namespaces);
    }
}
