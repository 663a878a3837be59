using System.Net.Http;
using System.Text;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.AISolutions.Abstractions.Constants;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;

namespace UiPath.TestManagementHub.AISolutions.Clients;

/// <summary>
/// Typed client of the LLM gateway: posts a system and a user message to the model's address
/// (the gateway's base URI, the model's URL fragments and query parameters) and returns the JSON
/// reply. The token comes from the primary handler.
/// </summary>
public class LlmGatewayClient : ILlmGatewayClient
{
    public const string RequestedFeature = "TestManager";

    private readonly HttpClient _httpClient;
    private readonly LlmGatewayConfiguration _configuration;

    public LlmGatewayClient(HttpClient httpClient, IOptions<LlmGatewayConfiguration> configuration)
    {
        _httpClient = httpClient;
        _configuration = configuration.Value;
    }

    public async Task<JObject> PostAsync(AIModelDto aiModel, string systemPrompt, string userPrompt)
    {
        var payload = new JObject
        {
            [RequestConstants.Messages] = new JArray
            {
                new JObject { ["role"] = RequestConstants.SystemRole, ["content"] = systemPrompt },
                new JObject { ["role"] = RequestConstants.UserRole, ["content"] = userPrompt },
            },
            [RequestConstants.Temperature] = aiModel.Temperature,
        };

        using var request = new HttpRequestMessage(HttpMethod.Post, BuildUrl(aiModel))
        {
            Content = new StringContent(payload.ToString(Formatting.None), Encoding.UTF8, "application/json")
        };
        request.Headers.Add(RequestConstants.ResponseStreamEnabledHeader, aiModel.StreamEnabled.ToString().ToLowerInvariant());
        request.Headers.Add(RequestConstants.TimeoutSecondsHeader, aiModel.Timeout.ToString());
        request.Headers.Add(RequestConstants.ResponseRequestedFeatureHeader, RequestedFeature);

        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(aiModel.Timeout));
        using var response = await _httpClient.SendAsync(request, timeout.Token);
        var body = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            throw new HttpClientApiException($"The LLM gateway answered {response.StatusCode} for model {aiModel.Name}", response.StatusCode, body);
        }

        return JObject.Parse(body);
    }

    private string BuildUrl(AIModelDto aiModel)
    {
        var url = _configuration.BaseUri.TrimEnd('/');
        if (aiModel.UrlFragments?.Count > 0)
        {
            url += "/" + string.Join("/", aiModel.UrlFragments.Select(fragment => fragment.Trim('/')));
        }

        if (aiModel.QueryParams?.Count > 0)
        {
            url += "?" + string.Join("&", aiModel.QueryParams);
        }

        return url;
    }
}
