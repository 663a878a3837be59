using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Platform.HttpClients;

/// <summary>
/// Base of the platform's typed HTTP clients: JSON bodies, the operation's correlation id and
/// cancellation token on each call, and a failed status raised as an HttpClientApiException.
/// </summary>
public abstract class BaseTypedClient<T>
{
    public const string CorrelationIdHeader = "X-Correlation-Id";

    protected readonly HttpClient HttpClient;
    protected readonly ILogger<T> Logger;
    protected readonly IOperationContextAccessor OperationContextAccessor;

    protected BaseTypedClient(HttpClient httpClient, ILogger<T> logger, IOperationContextAccessor operationContextAccessor)
    {
        HttpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        Logger = logger;
        OperationContextAccessor = operationContextAccessor;
    }

    protected Task<string> GetAsync(string url) => SendAsync(HttpMethod.Get, url, null);

    protected async Task<TResult> GetAsync<TResult>(string url) => Deserialize<TResult>(await GetAsync(url));

    protected Task<string> PostAsync(string url, object payload) => SendAsync(HttpMethod.Post, url, payload);

    protected async Task<TResult> PostAsync<TResult>(string url, object payload) => Deserialize<TResult>(await PostAsync(url, payload));

    protected Task<string> DeleteAsync(string url) => SendAsync(HttpMethod.Delete, url, null);

    private async Task<string> SendAsync(HttpMethod method, string url, object payload)
    {
        using var request = new HttpRequestMessage(method, url);
        if (payload != null)
        {
            request.Content = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
        }

        var context = OperationContextAccessor?.OperationContext;
        if (context != null)
        {
            request.Headers.TryAddWithoutValidation(CorrelationIdHeader, context.CorrelationId.ToString());
        }

        using var response = await HttpClient.SendAsync(request, context?.CancellationToken ?? default);
        var body = response.Content == null ? null : await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            Logger?.LogWarning("{Method} {Url} answered {StatusCode}", method, url, response.StatusCode);
            throw new HttpClientApiException($"{method} {url} failed with status {response.StatusCode}", response.StatusCode, body);
        }

        return body;
    }

    private static TResult Deserialize<TResult>(string body) =>
        string.IsNullOrEmpty(body) ? default : JsonConvert.DeserializeObject<TResult>(body);
}
