/*
 * Parses YAML strings into a whole workflow model, one activity, or only dependencies; the first
 * two take interpolation flags that default to false.
 */
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface ILMYamlModelGenerator
{
    LMYamlModelDeserializationResult Deserialize(string yamlString, bool supportInterpolatedExpressions = false);
    LMYamlActivityDeserializationResult DeserializeActivity(string activityYaml, bool translateInterpolated = false);
    LMYamlDependenciesModel DeserializeDependencies(string yamlString);
}
