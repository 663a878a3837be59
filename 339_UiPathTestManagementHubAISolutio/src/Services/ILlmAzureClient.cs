/*
 * Declares one call that sends system and user prompts and returns JSON objects.
 */
using Newtonsoft.Json.Linq;

namespace UiPath.TestManagementHub.AISolutions.Services;

public interface ILlmAzureClient
{
    Task<List<JObject>> CallAzureOpenAIApiAsync(string systemPrompt, string userPrompt);
}
