/*
 * Pairs a deserialized LMYamlModel with a thread-safe error bag; both start non-null.
 */
using System.Collections.Concurrent;
using YamlDotNet.Serialization;

namespace UiPath.LanguageModel.Workflow.Models
{
    public class LMYamlModelDeserializationResult
    {
        public LMYamlModel Model { get; set; } = new LMYamlModel();
        public ConcurrentBag<string> Errors { get; set; } = new ConcurrentBag<string>();
    }
}
