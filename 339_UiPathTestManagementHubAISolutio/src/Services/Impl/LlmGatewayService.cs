using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.AISolutions.Abstractions.Constants;
using UiPath.TestManagementHub.AISolutions.Abstractions.DTOs;
using UiPath.TestManagementHub.AISolutions.Abstractions.Prompts;
using UiPath.TestManagementHub.AISolutions.Abstractions.Services;
using UiPath.TestManagementHub.AISolutions.Clients;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Helper;

namespace UiPath.TestManagementHub.AISolutions.Services.Impl;

/// <summary>
/// Sends prompts to a model of the LLM gateway. A prompt descriptor names the folder of its
/// system and user prompt files (Prompts/Category[/SubCategory]); each placeholder key found in a
/// file is replaced by its value. The reply's text is read at the model's ResponseOption path
/// (the chat completion's first message by default) and returned as text, or as the first JSON
/// object in it for any other result type.
/// </summary>
public class LlmGatewayService : ILlmGatewayService
{
    public const string DefaultResponsePath = "choices[0].message.content";

    private readonly ILlmGatewayClient _client;
    private readonly LlmGatewayConfiguration _configuration;
    private readonly ILogger<LlmGatewayService> _logger;

    public LlmGatewayService(ILlmGatewayClient client, IOptions<LlmGatewayConfiguration> configuration, ILogger<LlmGatewayService> logger)
    {
        _client = client;
        _configuration = configuration.Value;
        _logger = logger;
    }

    public Task<T> InvokeOpenAIApiAsync<T>(string systemPrompt, string userPrompt)
        => InvokeOpenAIApiAsync<T>(_configuration.DefaultAIModelName, systemPrompt, userPrompt);

    public Task<T> InvokeOpenAIApiAsync<T>(PromptOptions options)
        => InvokeOpenAIApiAsync<T>(_configuration.DefaultAIModelName, options);

    public Task<T> InvokeOpenAIApiAsync<T>(string aiModelName, PromptOptions options)
        => InvokeOpenAIApiAsync<T>(aiModelName,
            ReadPrompt(options.Prompt, AISolutionsConstants.SystemPromptFileName, options.SystemPromptProperties),
            ReadPrompt(options.Prompt, AISolutionsConstants.UserPromptFileName, options.UserPromptProperties));

    public async Task<T> InvokeOpenAIApiAsync<T>(string aiModelName, string systemPrompt, string userPrompt)
    {
        var aiModel = _configuration.GetAIModelByName(aiModelName)
            ?? throw new ArgumentException($"The LLM gateway has no model named '{aiModelName}'.", nameof(aiModelName));

        var reply = await Retry.IfThrowsAsync(() => _client.PostAsync(aiModel, systemPrompt, userPrompt), _logger, _configuration.MaxRetryCount + 1);
        var content = reply.SelectToken(string.IsNullOrEmpty(aiModel.ResponseOption) ? DefaultResponsePath : aiModel.ResponseOption)?.ToString();

        if (typeof(T) == typeof(string))
        {
            return (T)(object)content;
        }

        var json = content.ExtractJson().FirstOrDefault();
        return json == null ? default : json.ToObject<T>();
    }

    private static string ReadPrompt(PromptDto prompt, string fileName, IDictionary<string, string> properties)
    {
        var folder = Path.Combine(AppContext.BaseDirectory, AISolutionsConstants.PromptsDirectoryName, prompt.Category, prompt.SubCategory ?? string.Empty);
        var text = File.ReadAllText(Path.Combine(folder, fileName));
        foreach (var property in properties ?? new Dictionary<string, string>())
        {
            text = text.Replace(property.Key, property.Value ?? string.Empty);
        }

        return text;
    }
}
