/*
 * Asynchronously turns an LMYamlModel into an ActivityGenerationResult; the caller passes in a
 * thread-safe bag that gathers error strings.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface IWorkflowDeserializer
{
    Task<ActivityGenerationResult> DeserializeAsync(LMYamlModel yamlModel, ConcurrentBag<string> errors);
}
