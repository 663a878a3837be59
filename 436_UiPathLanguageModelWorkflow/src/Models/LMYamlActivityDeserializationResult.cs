/*
 * Pairs one deserialized ActivityModel with a thread-safe error bag; both start non-null.
 */
using System.Collections.Concurrent;

namespace UiPath.LanguageModel.Workflow.Models;

public class LMYamlActivityDeserializationResult
{
    public ActivityModel Model { get; set; } = new ActivityModel();
    public ConcurrentBag<string> Errors { get; set; } = new ConcurrentBag<string>();
}
