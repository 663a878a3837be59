using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using UiPath.IdentityServer.Common;

namespace UiPath.IdentityServer.Web.Extensions.Authentication
{
    /// <summary>
    /// The OpenID Connect handler with the provider taken from the request: before a challenge
    /// or sign-out from its properties, before a callback from the state the provider sent back.
    /// </summary>
    public class MultiTenantOpenIdConnectHandler : OpenIdConnectHandler
    {
        public MultiTenantOpenIdConnectHandler(IOptionsMonitor<OpenIdConnectOptions> options, ILoggerFactory logger,
            HtmlEncoder htmlEncoder, UrlEncoder encoder)
            : base(options, logger, htmlEncoder, encoder)
        {
        }

        protected override Task HandleChallengeAsync(AuthenticationProperties properties)
        {
            MultiTenantOpenIdConnectConfigurationManager.SetAuthority(Context, properties);
            return base.HandleChallengeAsync(properties);
        }

        public override Task SignOutAsync(AuthenticationProperties properties)
        {
            MultiTenantOpenIdConnectConfigurationManager.SetAuthority(Context, properties);
            return base.SignOutAsync(properties);
        }

        protected override Task<HandleRequestResult> HandleRemoteAuthenticateAsync()
        {
            var state = Request.HasFormContentType && Request.Form.ContainsKey(OpenIdConnectParameterNames.State)
                ? Request.Form[OpenIdConnectParameterNames.State].ToString()
                : Request.Query[OpenIdConnectParameterNames.State].ToString();
            var properties = ReadState(state);
            MultiTenantOpenIdConnectConfigurationManager.SetAuthority(Context, properties);
            return base.HandleRemoteAuthenticateAsync();
        }

        private AuthenticationProperties ReadState(string state)
        {
            if (string.IsNullOrEmpty(state))
            {
                return null;
            }

            var properties = Options.StateDataFormat.Unprotect(state);
            if (properties != null && properties.Items.TryGetValue(OpenIdConnectDefaults.UserstatePropertiesKey, out var userState))
            {
                // The properties of the challenge ride inside the user state; the outer ones only
                // carry the correlation.
                return Options.StateDataFormat.Unprotect(userState) ?? properties;
            }

            return properties;
        }

        internal static string Item(AuthenticationProperties properties, string key)
        {
            return properties != null && properties.Items.TryGetValue(key, out var value) ? value : null;
        }

        public static OpenIdConnectEvents CreateEvents()
        {
            return new OpenIdConnectEvents
            {
                OnRedirectToIdentityProvider = context =>
                {
                    context.ProtocolMessage.ClientId = Item(context.Properties, MultiTenantOpenIdConnectConstants.ClientId);
                    if (context.Properties.GetParameter<IDictionary<string, string>>(MultiTenantOpenIdConnectConstants.ChallengeParameters) is { } extra)
                    {
                        foreach (var pair in extra)
                        {
                            context.ProtocolMessage.SetParameter(pair.Key, pair.Value);
                        }
                    }

                    return Task.CompletedTask;
                },
                OnAuthorizationCodeReceived = context =>
                {
                    context.TokenEndpointRequest.ClientId = Item(context.Properties, MultiTenantOpenIdConnectConstants.ClientId);
                    context.TokenEndpointRequest.ClientSecret = Item(context.Properties, MultiTenantOpenIdConnectConstants.ClientSecret);
                    return Task.CompletedTask;
                },
                OnTokenValidated = context =>
                {
                    // Audience checks are off in the shared options: the token must name the
                    // provider's client.
                    var clientId = Item(context.Properties, MultiTenantOpenIdConnectConstants.ClientId);
                    if (context.SecurityToken != null && !context.SecurityToken.Audiences.Contains(clientId))
                    {
                        context.Fail("The id_token was not issued for the provider's client.");
                    }

                    return Task.CompletedTask;
                },
                OnRedirectToIdentityProviderForSignOut = context =>
                {
                    context.ProtocolMessage.ClientId = Item(context.Properties, MultiTenantOpenIdConnectConstants.ClientId);
                    var logoutUrl = Item(context.Properties, MultiTenantOpenIdConnectConstants.ExternalLogoutUrl);
                    if (!string.IsNullOrEmpty(logoutUrl))
                    {
                        context.ProtocolMessage.IssuerAddress = logoutUrl;
                    }

                    var postLogout = Item(context.Properties, MultiTenantOpenIdConnectConstants.PostLogoutRedirectUri);
                    if (!string.IsNullOrEmpty(postLogout))
                    {
                        context.ProtocolMessage.PostLogoutRedirectUri = postLogout;
                    }

                    return Task.CompletedTask;
                }
            };
        }
    }

    /// <summary>
    /// The discovery document of the current request's provider (its authority, set by the
    /// handler), one configuration manager per authority, each refreshed after the cache time.
    /// </summary>
    public class MultiTenantOpenIdConnectConfigurationManager : IConfigurationManager<OpenIdConnectConfiguration>
    {
        private const string AuthorityItem = "UiPath.MultiTenantOpenId.Authority";
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly TimeSpan _refreshInterval;
        private readonly ConcurrentDictionary<string, ConfigurationManager<OpenIdConnectConfiguration>> _managers = new();

        public MultiTenantOpenIdConnectConfigurationManager(IHttpContextAccessor httpContextAccessor, TimeSpan refreshInterval)
        {
            _httpContextAccessor = httpContextAccessor;
            _refreshInterval = refreshInterval;
        }

        internal static void SetAuthority(HttpContext context, AuthenticationProperties properties)
        {
            var authority = MultiTenantOpenIdConnectHandler.Item(properties, MultiTenantOpenIdConnectConstants.Authority);
            if (!string.IsNullOrEmpty(authority))
            {
                context.Items[AuthorityItem] = authority;
            }
        }

        public Task<OpenIdConnectConfiguration> GetConfigurationAsync(CancellationToken cancel)
        {
            return ManagerFor(CurrentAuthority()).GetConfigurationAsync(cancel);
        }

        public void RequestRefresh()
        {
            var authority = _httpContextAccessor.HttpContext?.Items[AuthorityItem] as string;
            if (authority != null && _managers.TryGetValue(authority, out var manager))
            {
                manager.RequestRefresh();
            }
        }

        private string CurrentAuthority()
        {
            return _httpContextAccessor.HttpContext?.Items[AuthorityItem] as string
                ?? throw new InvalidOperationException("The OpenID Connect provider's authority is missing from the request.");
        }

        private ConfigurationManager<OpenIdConnectConfiguration> ManagerFor(string authority)
        {
            return _managers.GetOrAdd(authority, a => new ConfigurationManager<OpenIdConnectConfiguration>(
                a.TrimEnd('/') + "/.well-known/openid-configuration",
                new OpenIdConnectConfigurationRetriever(),
                new HttpDocumentRetriever { RequireHttps = a.StartsWith("https", StringComparison.OrdinalIgnoreCase) })
            {
                AutomaticRefreshInterval = _refreshInterval
            });
        }
    }
}
