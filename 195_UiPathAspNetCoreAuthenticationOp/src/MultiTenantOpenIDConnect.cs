/*
 * Serves fixed OpenID Connect options through the IOptionsMonitor interface, and builds a Polly
 * policy from AppSettings for retrying asynchronous work. The monitor takes a snapshot of chosen
 * option values when it is built and returns that same object for each Get of the oidc name. The
 * two classes share no state.
 */
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Options;
using System;
using UiPath.IdentityServer.Application.Settings;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Protocols;
using Polly;

namespace UiPath.AspNetCore.Authentication.OpenIdConnect.MultiTenant;

/// <summary>
/// This is an OIDC implementation whose <see cref="OpenIdConnectOptions"/> cannot be changed once registered.
/// </summary>
public class MultiTenantOptionMonitor : IOptionsMonitor<OpenIdConnectOptions>
{
    public MultiTenantOptionMonitor(OpenIdConnectOptions options)
    {
        // Only the listed properties are carried over, and any other setting on the source keeps
        // the new object's default.
        CurrentValue = new OpenIdConnectOptions
        {
            ClientId = options.ClientId,
            ClientSecret = options.ClientSecret,
            Authority = options.Authority,
            Events = options.Events,
            SignInScheme = options.SignInScheme,
            SaveTokens = options.SaveTokens,
            GetClaimsFromUserInfoEndpoint = options.GetClaimsFromUserInfoEndpoint,
            RequireHttpsMetadata = options.RequireHttpsMetadata,
            ResponseType = options.ResponseType,
            ConfigurationManager = options.ConfigurationManager,
            StateDataFormat = options.StateDataFormat,
            StringDataFormat = options.StringDataFormat,
            MultiTenantOptionsCacheExpirationInMinutes = options.MultiTenantOptionsCacheExpirationInMinutes,
            SaveOidcStateInDistributedCache = options.SaveOidcStateInDistributedCache,
            NonceCookie = options.NonceCookie,
            CorrelationCookie = options.CorrelationCookie
        };

        // Scope entries are added one at a time into the new object's own collection rather than
        // assigned.
        foreach (var scope in options.Scope)
        {
            CurrentValue.Scope.Add(scope);
        }
    }

    public OpenIdConnectOptions CurrentValue { get; }

    /// <summary>
    /// Returns the <see cref="OpenIdConnectOptions"/> of the OIDC scheme.
    /// </summary>
    public OpenIdConnectOptions Get(string name)
    {
        if (name == "oidc")
        {
            return CurrentValue;
        }
        else
        {
            // Any scheme name other than oidc, null included, fails with a plain Exception.
            throw new Exception();
        }
    }

    public IDisposable OnChange(Action<OpenIdConnectOptions, string> listener)
    {
        // No listener is ever stored or called, because the snapshot never changes.
        return null!;
    }
}

public class PolicyHelper
{
    public PolicyHelper(IOptions<AppSettings> appSettings)
    {
        var remoteDiscoveryDocumentRetryCount = appSettings.Value.RemoteDiscoveryDocumentRetryCount;
        // A retry count of zero turns retries off with a pass-through policy.
        if (remoteDiscoveryDocumentRetryCount == 0)
        {
            RemoteOpenIdConfigPolicy = Policy.NoOpAsync();
            return;
        }
        // Only InvalidOperationException triggers a retry. The delay doubles from 500 ms, so a
        // count of 3 waits 500, 1000 and 2000 ms across up to four attempts.
        RemoteOpenIdConfigPolicy = Policy.Handle<InvalidOperationException>()
            .WaitAndRetryAsync(remoteDiscoveryDocumentRetryCount,
                attempt => TimeSpan.FromMilliseconds(500 * Math.Pow(2, attempt - 1)));
    }

    public AsyncPolicy RemoteOpenIdConfigPolicy { get; }
}
