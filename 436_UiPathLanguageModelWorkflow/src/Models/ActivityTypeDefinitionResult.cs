/*
 * Immutable outcome of generating an activity type definition: a success flag plus the main type
 * definition text, additional type definitions and additional namespaces.
 */
using Microsoft.CodeAnalysis.CSharp.Scripting;

namespace UiPath.LanguageModel.Workflow.Models;

public class ActivityTypeDefinitionResult
{
    public ActivityTypeDefinitionResult(bool success, string typeDefinition, string additionalTypeDefinitions, string additionalTypeNamespaces)
    {
        Success = success;
        TypeDefinition = typeDefinition;
        AdditionalTypeDefinitions = additionalTypeDefinitions;
        AdditionalTypeNamespaces = additionalTypeNamespaces;
    }

    /// <summary>
    /// Builds a successful result; the three strings are stored exactly as given.
    /// </summary>
    public static ActivityTypeDefinitionResult SuccessResult(string typeDefinition, string additionalTypeDefinitions, string additionalTypeNamespaces)
    {
        return new ActivityTypeDefinitionResult(true, typeDefinition, additionalTypeDefinitions, additionalTypeNamespaces);
    }

    /// <summary>
    /// Builds a failed result whose three text properties are all null, so readers should check
    /// Success before using them.
    /// </summary>
    public static ActivityTypeDefinitionResult FailResult()
    {
        return new ActivityTypeDefinitionResult(false, null, null, null);
    }

    public bool Success { get; }
    public string TypeDefinition { get; }
    public string AdditionalTypeDefinitions { get; }
    public string AdditionalTypeNamespaces { get; }
}
