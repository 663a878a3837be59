/*
 * Builds activities from parsed YAML: either a whole workflow from a model, collecting errors into
 * a concurrent bag, or one activity created or updated within given scope.
 */
using System.Activities;
using System.Collections.Concurrent;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface IWorkflowGenerator
{
    Task<ActivityGenerationResult> GenerateAsync(LMYamlModel yamlModel, ConcurrentBag<string> errors);

    Task<ActivityGenerationResult> CreateOrUpdateActivityAsync(Activity activity, LMYamlActivityDeserializationResult activityResult,
        IDictionary<string, Type> inScopeVariablesAndArguments, IEnumerable<string> importedNamespaces);
}
