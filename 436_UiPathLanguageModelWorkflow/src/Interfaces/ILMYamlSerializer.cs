/*
 * Asynchronously serializes either a whole ActivityBuilder, with a callCacheMetadata flag that
 * defaults to false, or one activity given its in-scope variables and namespaces.
 */
using System.Activities;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

/// <summary>
/// Serializing service
/// </summary>
public interface ILMYamlSerializer
{
    Task<LMYamlGenerationResult> SerializeAsModelAsync(ActivityBuilder activityBuilder, bool callCacheMetadata = false);
    Task<LMYamlGenerationResult> SerializeAsModelAsync(Activity activity, IDictionary<string, Type> variablesInScope, IEnumerable<string> importedNamespaces);
}
