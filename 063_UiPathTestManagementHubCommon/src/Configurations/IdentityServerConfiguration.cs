/*
 * Describes OpenID Connect sign-in settings, with defaults for response type, scopes and redirect
 * paths that apply both in code and when the JSON omits them. The scope arrays start as clones of
 * static defaults and use Json.NET ShouldSerialize methods so they are written out only when
 * changed. An extension method reads the first configured tenant as a Guid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class IdentityServerConfiguration
{
    /// <summary>
    /// Built once from the identity-resource scopes followed by the identity-server API scopes; the
    /// order matters because ShouldSerializeScopes compares the arrays as sequences.
    /// </summary>
    private static readonly string[] ScopesDefaultValue = OAuthScopes.IdentityResourcesScopes
        .Concat(OAuthScopes.IdentityServerApiScopes)
        .ToArray();

    private static readonly string[] PasswordScopesDefaultValue = { "Testmanager", "IdentityServerApi" };

    #region Properties
    [JsonProperty(nameof(Authority))]
    public string Authority { get; set; }

    [JsonProperty(nameof(IdentityServerClientId), NullValueHandling = NullValueHandling.Ignore)]
    public string IdentityServerClientId { get; set; }

    [JsonProperty(nameof(IdentityServerClientSecret), NullValueHandling = NullValueHandling.Ignore)]
    public string IdentityServerClientSecret { get; set; }

    [JsonProperty(nameof(ResponseType), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue("code id_token")]
    public string ResponseType { get; set; } = "code id_token";

    /// <summary>
    /// Json.NET calls this before writing Scopes; it returns false only when the array holds the
    /// defaults in the same order, so a reordered list is still written.
    /// </summary>
    public bool ShouldSerializeScopes()
    {
        return Scopes is null || !Scopes.SequenceEqual(ScopesDefaultValue);
    }

    [JsonProperty(nameof(Scopes))]
    public string[] Scopes { get; set; } = (string[]) ScopesDefaultValue.Clone();

    public bool ShouldSerializePasswordScopes()
    {
        return PasswordScopes is null || !PasswordScopes.SequenceEqual(PasswordScopesDefaultValue);
    }

    [JsonProperty(nameof(PasswordScopes))]
    public string[] PasswordScopes { get; set; } = (string[]) PasswordScopesDefaultValue.Clone();


    [JsonProperty(nameof(Tenants))]
    public List<string> Tenants { get; set; } = new();

    [JsonProperty(nameof(SignedOutRedirectUri), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue("/signed-out")]
    public string SignedOutRedirectUri { get; set; } = "/signed-out";

    [JsonProperty(nameof(CallbackPath), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue("/api/signin-oidc")]
    public string CallbackPath { get; set; } = "/api/signin-oidc";

    [JsonProperty(nameof(SignedOutCallbackPath), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue("/api/signout-oidc")]
    public string SignedOutCallbackPath { get; set; } = "/api/signout-oidc";

    [JsonProperty(nameof(UnauthorizedPath), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue("/unauthorized")]
    public string UnauthorizedPath { get; set; } = "/unauthorized";

    #endregion
}

public static class IdentityServerConfigurationExtensions
{
    /// <summary>
    /// Reads only the first tenant: null, blank or non-Guid text yields Guid.Empty, and so does an
    /// empty Tenants list.
    /// </summary>
    public static Guid GetDefaultTenantKey(this IdentityServerConfiguration configuration)
    {
        var defaultTenantKey = configuration.Tenants.FirstOrDefault();
        if (!string.IsNullOrWhiteSpace(defaultTenantKey) && Guid.TryParse(defaultTenantKey, out var result))
        {
            return result;
        }
        return Guid.Empty;
    }
}
