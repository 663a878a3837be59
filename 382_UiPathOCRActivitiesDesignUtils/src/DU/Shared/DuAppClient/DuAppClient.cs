using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UiPath.DU.Shared.DuAppClient;

/// <summary>
/// The service's routes are not in the sources: the path follows the operation's name.
/// </summary>
internal class DuAppClient : IDuAppClient
{
    private static readonly HttpClient s_httpClient = new HttpClient();

    private readonly Uri _baseAddress;
    private readonly IReadOnlyDictionary<string, string> _headers;

    public DuAppClient(Uri baseAddress, IReadOnlyDictionary<string, string> headers)
    {
        _baseAddress = baseAddress;
        _headers = headers;
    }

    /// <summary>
    /// A failure status throws HttpRequestException; the body is the key as a JSON string.
    /// </summary>
    public async Task<string> GetApiKey()
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, new Uri(_baseAddress, "api/DuApp/GetApiKey"));
        foreach (var header in _headers)
        {
            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
        }

        using var response = await s_httpClient.SendAsync(request);
        response.EnsureSuccessStatusCode();
        return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
    }
}
