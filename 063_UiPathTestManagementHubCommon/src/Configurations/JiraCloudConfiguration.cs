/*
 * Holds OAuth app credentials for the cloud Jira integration; every key is Required.Always, so
 * deserialization fails when any of them is missing.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class JiraCloudConfiguration
{
    [JsonProperty(nameof(OAuthApp), Required = Required.Always)]
    public JiraCloudOAuthAppConfiguration OAuthApp { get; set; }

    public bool IsEmptyOrDefault()
    {
        return OAuthApp == null || OAuthApp.IsEmptyOrDefault();
    }
}

public class JiraCloudOAuthAppConfiguration
{
    [JsonProperty(nameof(ClientId), Required = Required.Always)]
    public string ClientId { get; set; }

    [JsonProperty(nameof(ClientSecret), Required = Required.Always)]
    public string ClientSecret { get; set; }

    [JsonProperty(nameof(RedirectUri), Required = Required.Always)]
    public string RedirectUri { get; set; }

    /// <summary>
    /// Counts as empty only when all three values are null or empty; the parent also counts a null
    /// OAuthApp as empty.
    /// </summary>
    public bool IsEmptyOrDefault()
    {
        return string.IsNullOrEmpty(ClientId) && string.IsNullOrEmpty(ClientSecret) && string.IsNullOrEmpty(RedirectUri);
    }
}
