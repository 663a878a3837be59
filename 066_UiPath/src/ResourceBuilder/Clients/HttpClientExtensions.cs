/*
 * Fluent helpers that put tenant, account, IP-range and bearer headers on an HttpClient's defaults
 * and return the same client for chaining.
 */
using System.Net.Http.Headers;

namespace UiPath.ResourceBuilder.Clients;

public static class HttpClientExtensions
{
    public static HttpClient AddDefaultHeaders(this HttpClient client, string tenantId, string accountId, bool gatewayIntegrationEnabled, string ipRangeBypassSecret = null)
    {
        if (!string.IsNullOrEmpty(tenantId))
        {
            // DefaultRequestHeaders.Add appends a value. Calling AddDefaultHeaders twice on one
            // client therefore gives this header two values, while the IP-range header below is
            // replaced.
            client.DefaultRequestHeaders.Add("X-UIPATH-Internal-TenantId", tenantId);
        }

        if (!string.IsNullOrEmpty(accountId))
        {
            client.DefaultRequestHeaders.Add("X-UiPath-Internal-AccountId", accountId);
        }

        // The tenant id is sent a second time, under the global-id name, only when gateway
        // integration is off and a tenant id exists.
        if (!gatewayIntegrationEnabled && !string.IsNullOrEmpty(tenantId))
        {
            client.DefaultRequestHeaders.Add("X-UIPATH-TenantGlobalId", tenantId);
        }

        // This check lets an empty string through, but Set then skips it because it rejects blank
        // values.
        if (ipRangeBypassSecret != null)
        {
            client.DefaultRequestHeaders.Set("X-UiPath-S2S-IpRange", ipRangeBypassSecret);
        }

        return client;
    }

    public static HttpClient AddAuthorization(this HttpClient client, string accessToken)
    {
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

        return client;
    }

    /// <summary>
    /// Replaces a header instead of appending to it. It does nothing when the name or value is
    /// null, empty or whitespace.
    /// </summary>
    public static void Set(this HttpRequestHeaders headers, string name, string value)
    {
        if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(value))
        {
            return;
        }

        if (headers.Contains(name))
        {
            headers.Remove(name);
        }
        headers.Add(name, value);
    }
}
