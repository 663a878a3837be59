/*
 * Builds endpoint URLs from command options. ExpandIdentityUrl picks an identity base from
 * whichever credential is supplied: a refresh token, an application id, or neither.
 * ExpandOrchestratorUrl calls it and, for cloud hosts or an "identity_/" identity URL, appends an
 * account/tenant/"orchestrator_" path. Every join goes through ConcatAsUri, which the
 * token-endpoint helpers also use to append "connect/token" or "oauth/token".
 */
using System;
using UiPath.CommandLine.Core.Arguments;
using UiPath.CommandLine.Core.Extensions;

namespace UiPath.CommandLine.Core.IdentityHandlers.Utils
{
    public static class UiPathUrlExtensions
    {
        private const string DefaultIdentity = "identity_/";
        private const string MsiIdentity = "identity/";
        private const string AlphaDomainName = "alpha.uipath.com";
        private const string StagingDomainName = "staging.uipath.com";
        private const string CloudDomainName = "cloud.uipath.com";

        // Should remain "static" as the format for the identity server changes.
        public static string AsIdentityServiceUrl(this string baseUrl, bool isMsiDeployment = false)
        {
            return baseUrl.ConcatAsUri(isMsiDeployment ? MsiIdentity : DefaultIdentity);
        }

        public static string ExpandOrchestratorUrl(this BaseAuthenticatedOptions options)
        {
            // The URL is made slash-terminated before the domain checks, and it is returned in
            // that form when no path is appended.
            var orchestratorUrl = options.OrchestratorUrl.EndsWith('/') ? options.OrchestratorUrl : options.OrchestratorUrl + "/";

            // support for personal orchestrators. Only for Application Registration and Refresh Token.
            if (IsCloudOrchestrator(orchestratorUrl) || IsCloudOrAutomationSuiteIdentity(options.ExpandIdentityUrl()))
            {
                if (options.ApplicationId.HasContent())
                {
                    orchestratorUrl = orchestratorUrl.ConcatAsUri($"{options.AccountForApp}/{options.OrchestratorTenant}/orchestrator_");
                }
                else if (options.RefreshToken.HasContent())
                {
                    orchestratorUrl = orchestratorUrl.ConcatAsUri($"{options.AccountName}/{options.OrchestratorTenant}/orchestrator_");
                }
            }

            return orchestratorUrl;
        }

        public static string ExpandIdentityUrl(this BaseAuthenticatedOptions options)
        {
            string identityServiceUrl;

            if (options.RefreshToken.HasContent())
            {
                // The environment variable overrides AuthorizationUrl. The result can be null when
                // both are absent, and unlike the next branch no trailing slash is added.
                identityServiceUrl = Environment.GetEnvironmentVariable("OrchestratorAuthorizationUriOverride") ?? options.AuthorizationUrl;
            }
            else if (options.ApplicationId.HasContent())
            {
                identityServiceUrl = options.AuthorizationUrl.HasContent() ? options.AuthorizationUrl : options.OrchestratorUrl.AsIdentityServiceUrl();
                if (!identityServiceUrl.EndsWith('/'))
                {
                    identityServiceUrl += "/";
                }
            }
            else
            {
                // Used when neither a refresh token nor an application id is given, and takes the
                // "identity/" form.
                identityServiceUrl = options.OrchestratorUrl.AsIdentityServiceUrl(isMsiDeployment: true);
            }

            return identityServiceUrl;
        }

        public static string ConcatAsUri(this string baseUrl, string relative)
        {
            var baseUri = new Uri(baseUrl.EndsWith('/') ? baseUrl : baseUrl + "/");
            var concatUri = new Uri(baseUri, relative.StartsWith('/') ? relative[1..] : relative);

            return concatUri.AbsoluteUri;
        }

        internal static string AsConnectToken(this string identityServiceUrl)
        {
            return identityServiceUrl.ConcatAsUri("connect/token");
        }

        internal static string AsOauthToken(this string identityServiceUrl)
        {
            return identityServiceUrl.ConcatAsUri("oauth/token");
        }

        private static bool IsCloudOrchestrator(string orchestratorUrl)
        {
            // This is a plain substring test over the whole URL, not only the host name.
            return orchestratorUrl.Contains(AlphaDomainName)
                   || orchestratorUrl.Contains(StagingDomainName)
                   || orchestratorUrl.Contains(CloudDomainName);
        }

        private static bool IsCloudOrAutomationSuiteIdentity(string identityUrl)
        {
            // The MSI form "identity/" does not contain "identity_/", so it never matches. A null
            // URL from the refresh-token branch yields false.
            return identityUrl != null && identityUrl.Contains(DefaultIdentity);
        }
    }
}
