/*
 * Holds a generated LMYamlModel with its error bag and can render the model as YAML text.
 */
using System.Collections.Concurrent;
using UiPath.LanguageModel.Workflow.Yaml;

namespace UiPath.LanguageModel.Workflow.Models;

public class LMYamlGenerationResult
{
    internal LMYamlGenerationResult(LMYamlModel model, ConcurrentBag<string> errors)
    {
        Model = model;
        Errors = errors;
    }

    public LMYamlModel Model { get; private set; }
    public ConcurrentBag<string> Errors { get; private set; }

    public override string ToString()
    {
        var serializer = LMYamlModelSerializer.CreateYamlSerializer();
        // A new serializer is built on every call, and the method yields null when Errors is null.
        if (Errors != null)
            return serializer.Serialize(Model);
        return null;
    }
}
