/*
 * Client that posts a JSON message to a URL relative to its HttpClient's base address.
 */
using System.Text;
using Abp.Dependency;
using Newtonsoft.Json;

namespace UiPath.Orchestrator.AutomationSolutions.Services;

internal class AutomationSolutionsClient : IAutomationSolutionsClient, ITransientDependency
{
    private readonly HttpClient _httpClient;

    public AutomationSolutionsClient(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task PostAsync<T>(string callbackUrl, T message)
    {
        using var content = new StringContent(JsonConvert.SerializeObject(message), Encoding.UTF8, "application/json");
        await _httpClient.PostAsync(new Uri(callbackUrl.TrimStart('/'), UriKind.RelativeOrAbsolute), content);
    }
}
