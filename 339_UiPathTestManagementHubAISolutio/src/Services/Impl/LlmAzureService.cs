/*
 * Sends a system prompt and a user prompt to an Azure OpenAI chat endpoint, with the model and
 * sampling settings taken from configuration, and streams back the reply. Every streamed fragment
 * is joined into one string, and LlmIOHelper.ExtractJson turns that string into the returned list
 * of JSON objects.
 */
using Azure;
using Azure.AI.OpenAI;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.Json;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.AISolutions.Services.Impl;

public class LlmAzureService : ILlmAzureClient
{
    private readonly LlmAzureOpenAIConfiguration _llmAzureOpenAIConfiguration;

    [ExcludeFromCodeCoverage]
    public LlmAzureService(IOptions<LlmAzureOpenAIConfiguration> llmAzureOpenAIConfiguration)
    {
        if (llmAzureOpenAIConfiguration == null)
            throw new ArgumentNullException(nameof(llmAzureOpenAIConfiguration));
        // Value is read once, so this instance keeps the configuration it was built with.
        _llmAzureOpenAIConfiguration = llmAzureOpenAIConfiguration.Value;
    }

    [ExcludeFromCodeCoverage]
    public async Task<List<JObject>> CallAzureOpenAIApiAsync(string systemPrompt, string userPrompt)
    {
        // A new client is built on every call; new Uri throws if BaseUrl is null or not an
        // absolute URI.
        var client = new OpenAIClient(new Uri(_llmAzureOpenAIConfiguration.BaseUrl), new AzureKeyCredential(_llmAzureOpenAIConfiguration.SecretKey));

        var response = await client.GetChatCompletionsStreamingAsync(
            _llmAzureOpenAIConfiguration.Model,
            new ChatCompletionsOptions()
            {
                Messages =
                                 {
                                  new ChatMessage(ChatRole.System, systemPrompt),
                                  new ChatMessage(ChatRole.User, userPrompt),
                                 },
                Temperature = _llmAzureOpenAIConfiguration.Temperature,
                MaxTokens = _llmAzureOpenAIConfiguration.MaxTokens,
                NucleusSamplingFactor = _llmAzureOpenAIConfiguration.NucleusSamplingFactor,
                FrequencyPenalty = _llmAzureOpenAIConfiguration.FrequencyPenalty,
                PresencePenalty = _llmAzureOpenAIConfiguration.PresencePenalty
            });

        {
            using StreamingChatCompletions streamingChatCompletions = response.Value;
            StringBuilder responseAns = new StringBuilder();
            await foreach (StreamingChatChoice choice in streamingChatCompletions.GetChoicesStreaming())
            {
                await foreach (ChatMessage message in choice.GetMessageStreaming())
                {
                    // Streamed deltas can carry null Content, which Append skips; fragments from
                    // all choices go into one buffer in arrival order.
                    responseAns.Append(message.Content);
                }
            }

            // JSON is extracted only after the stream ends, since a single fragment may hold just
            // part of a token; the response stream is disposed on return.
            return LlmIOHelper.ExtractJson(responseAns.ToString());
        }
    }
}
