/*
 * Turns LM YAML text into activities: either a whole workflow, with optional external variables
 * and arguments, or one activity created or updated within given in-scope variables and
 * namespaces. It also loads the YAML model alone and lists package dependencies as name and
 * version pairs.
 */
using System.Activities;
using Newtonsoft.Json;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface ILMYamlDeserializer
{
    Task<ActivityGenerationResult> DeserializeAsync(string yamlString,
        IEnumerable<LocationReference> externalVariables = default, IEnumerable<DynamicActivityProperty> externalArguments = default);

	LMYamlModelDeserializationResult LoadLmYamlFrom(string yamlString);

    Task<ActivityGenerationResult> CreateOrUpdateActivityAsync(Activity activity, string activityYaml,
        IDictionary<string, Type> inScopeVariablesAndArguments, IEnumerable<string> importedNamespaces);

    IEnumerable<(string Name, string Version)> GetPackageDependencies(string yamlString);
}
