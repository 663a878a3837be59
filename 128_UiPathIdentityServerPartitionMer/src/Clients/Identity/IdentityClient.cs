/*
 * Gets a client-credentials access token for the OMS well-known client, then creates a tenant
 * under an organization using that token as a bearer header. Both public operations build a URL
 * from envUrl, send it through TrySendAsync, throw a plain Exception on a non-success status, and
 * read the JSON body with Newtonsoft.Json. TrySendAsync only writes failures to the console and
 * returns the response, so the status check is left to the caller. The instance owns one
 * HttpClient, created in the constructor and released in Dispose.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http.Headers;
using PartitionMerge.Helper;
using UiPath.IdentityServer.Common;
using static UiPath.IdentityServer.Common.IdentityServerResources;
using UiPath.IdentityServer.PartitionMerge.Entities;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.PartitionMerge.Clients.Identity;

public sealed class IdentityClient : IIdentityClient
{
    private const string IdentityTokenUri = "identity_/connect/token";
    private const string CreateTenantUri = "{0}/organization/api/organization/{1}/tenants";

    private readonly IUiPathLogger<IdentityClient> _logger;
    public HttpClient HttpClient { get; }

    public IdentityClient(IUiPathLogger<IdentityClient> logger)
    {
        var httpClientHandler = new HttpClientHandler();

        HttpClient = new HttpClient(httpClientHandler);
        
        _logger = logger;
    }

    public async Task<string> GetOmsS2SAccessTokenAsync(string envUrl, string omsS2sClientSecret)
    {
        var tokenUrl = $"{envUrl}/{IdentityTokenUri}";

        var parameters = new Dictionary<string, string>
            {
                { "grant_type", "client_credentials" },
                { "client_id", WellKnownClientIds.OMS.ToString() },
                { "client_secret", omsS2sClientSecret },
            };

        var content = ToUrlEncodedContent(parameters);

        // No bearer token is sent here, because the client secret travels in the form body
        // instead.
        var response = await TrySendAsync(HttpMethod.Post, tokenUrl, null, content);

        if (!response.IsSuccessStatusCode)
        {
            throw new Exception("Failed to get access token. Please check if the input envUrl and omsS2sClientSecret are valid");
        }

        var identityResponse = JsonConvert.DeserializeObject<IdentityResponse>(await response.Content.ReadAsStringAsync())!;

        return identityResponse.Access_Token;
    }

    public async Task<Tenant> CreateTenantAsync(
        string organizationId,
        Guid tenantId,
        string tenantName,
        string envUrl,
        string accessToken)
    {
        var createTenantURL = string.Format(CreateTenantUri, envUrl, organizationId);
        
        var requestContent = GetRequestContent(tenantName, tenantId);

        // A non-success status code is raised as an exception.
        var response = await TrySendAsync(HttpMethod.Post, createTenantURL, accessToken, requestContent);

        if (!response.IsSuccessStatusCode)
        {
            throw new Exception($"Failed to create tenant. StatusCode={response.StatusCode}");
        }

        var responseContent =
            await response.Content.ReadAsStringAsync();

        // The body of a successful response is deserialized directly.
        var tenantResponse = JsonConvert.DeserializeObject<TenantResponse>(responseContent)!;

        return new Tenant(tenantResponse.Name, tenantResponse.Id, tenantResponse.Status, organizationId, tenantResponse.OperationId);
    }

    /// <summary>
    /// Attaches an optional bearer token, extra headers and a body, then sends the request. On a
    /// failure status it writes the method, status, URL and response body to the console. It does
    /// not throw for a status code, so callers must check IsSuccessStatusCode.
    /// </summary>
    public async Task<HttpResponseMessage> TrySendAsync(
        HttpMethod httpMethod,
        string requestApiUrl,
        string? accessToken,
        HttpContent? content = null,
        List<KeyValuePair<string, string>>? headers = null)
    {
        // The request, and with it any content, is disposed when the method returns, while the
        // returned response stays readable.
        using var httpRequest = new HttpRequestMessage(httpMethod, requestApiUrl);

        if (accessToken != null)
            httpRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

        if (headers != null)
            foreach (var header in headers)
                httpRequest.Headers.Add(header.Key, header.Value);

        if (content != null)
            httpRequest.Content = content;

        var response = await HttpClient.SendAsync(httpRequest);

        if (!response.IsSuccessStatusCode)
        {
            Console.WriteLine($"Call to API Service failed for Method={response.RequestMessage!.Method}, StatusCode={response.StatusCode} on url={response.RequestMessage.RequestUri}");
            Console.WriteLine("Http Response Content:" + await response.Content.ReadAsStringAsync());
        }

        return response;
    }

    private StringContent ToUrlEncodedContent(IDictionary<string, string> parameters)
    {
        return new StringContent(ToUrlEncoded(parameters), System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
    }

    private string ToUrlEncoded(IDictionary<string, string> parameters)
    {
        if (parameters == null || parameters.Count == 0)
            return string.Empty;

        // Each key and value is percent-escaped and the pairs are joined with "&", with a null
        // value written as empty. For example, {a: "x y", b: null} gives "a=x%20y&b=".
        return string.Join("&", parameters.Select(kv => $"{Uri.EscapeDataString(kv.Key)}={Uri.EscapeDataString(kv.Value ?? string.Empty)}"));
    }

    #region Helpers

    /// <summary>
    /// Sends a fixed payload: the given id and name, isDemo set to false, and the product list
    /// "orchestrator" and "insights".
    /// </summary>
    private static HttpContent GetRequestContent(string tenantName, Guid tenantId)
        => new
        {
            id = tenantId,
            name = tenantName,
            isDemo = false,
            productNames = new[]
            {
                "orchestrator", "insights"
            }
        }.AsJsonStringContent();

    public void Dispose()
    {
        HttpClient?.Dispose();
        GC.SuppressFinalize(this);
    }
    #endregion
}
