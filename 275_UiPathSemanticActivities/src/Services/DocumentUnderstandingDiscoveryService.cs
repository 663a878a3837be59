using System.Net.Http;
using Newtonsoft.Json.Linq;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Services;

/// <summary>
/// Asks a document understanding server (its address before the "/du_/" path) for its projects, and for the
/// extractors of a project, with the model's key as the license header, as the extraction requests send it. Each
/// answer lists its items (id and name) under the list's name; a refused request throws.
/// </summary>
internal class DocumentUnderstandingDiscoveryService : IDocumentUnderstandingDiscoveryService
{
    private const string ProjectsPath = "/du_/api/framework/projects";
    private readonly HttpClient _httpClient;

    public DocumentUnderstandingDiscoveryService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public Task<IReadOnlyCollection<KeyValuePair<string, string>>> GetProjectsAsync(DUModel model, CancellationToken token) =>
        GetListAsync(model, ProjectsPath, "projects", token);

    public Task<IReadOnlyCollection<KeyValuePair<string, string>>> GetExtractorsAsync(DUModel model, CancellationToken token) =>
        GetListAsync(model, $"{ProjectsPath}/{Uri.EscapeDataString(model.ProjectId)}/extractors", "extractors", token);

    private async Task<IReadOnlyCollection<KeyValuePair<string, string>>> GetListAsync(DUModel model, string path, string listName, CancellationToken token)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, model.Url.TrimEnd('/') + path);
        if (!string.IsNullOrEmpty(model.ApiKey))
        {
            request.Headers.Add("X-UIPATH-License", model.ApiKey);
        }

        using var response = await _httpClient.SendAsync(request, token);
        response.EnsureSuccessStatusCode();
        var items = JObject.Parse(await response.Content.ReadAsStringAsync())[listName] as JArray ?? new JArray();
        return items.Select(item => new KeyValuePair<string, string>((string)item["id"], (string)item["name"])).ToList();
    }
}
