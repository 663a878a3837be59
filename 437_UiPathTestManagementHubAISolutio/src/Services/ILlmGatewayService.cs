/*
 * Contract for calling the LLM gateway and getting a typed result of type T.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.AISolutions.Abstractions.Prompts;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.Services;

public interface ILlmGatewayService
{
    /// <summary>
    /// The prompts can be given as ready-made strings or as PromptOptions. The overloads without
    /// aiModelName leave the choice of model to the implementation.
    /// </summary>
    Task<T> InvokeOpenAIApiAsync<T>(string aiModelName, string systemPrompt, string userPrompt);

    Task<T> InvokeOpenAIApiAsync<T>(string systemPrompt, string userPrompt);

    Task<T> InvokeOpenAIApiAsync<T>(string aiModelName, PromptOptions options);

    Task<T> InvokeOpenAIApiAsync<T>(PromptOptions options);
}
