/*
 * Checks the authentication cookie on each validation and, on authorize-endpoint requests, rejects
 * it and signs the user out when the session no longer fits the request. ValidatePrincipal first
 * runs security stamp validation. It then tests, in order, a hostLogin flag in acr_values, a
 * tenant in acr_values that is missing from the cookie's prt_id claims, a check_email flag while
 * email_verified is not true, and a refresh_session flag. The last two strip their flag from
 * Request.QueryString, so later handling of the same request sees the shortened query.
 */
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityServer4.Extensions;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.MultiTenant.Identity;

namespace UiPath.IdentityServer.Web.Application.Authentication
{
    public class TenantCookieAuthenticationEvents : CookieAuthenticationEvents
    {
        private readonly MultiTenantSignInManager _signInManager;
        /// <summary>
        /// Parses the acr_values parameter into a key/value dictionary and reads the hostLogin flag
        /// from it.
        /// </summary>
        private readonly IUrlSplitterService _acrSplitterService;
        private readonly ILogger<TenantCookieAuthenticationEvents> _logger;
        private readonly ISecurityStampValidator _securityStampValidator;

        public TenantCookieAuthenticationEvents(MultiTenantSignInManager signInManager, IUrlSplitterService acrSplitterService, ILogger<TenantCookieAuthenticationEvents> logger, ISecurityStampValidator securityStampValidator)
        {
            _signInManager = signInManager;
            _acrSplitterService = acrSplitterService;
            _logger = logger;
            _securityStampValidator = securityStampValidator;
        }

        public override async Task ValidatePrincipal(CookieValidatePrincipalContext context)
        {
            // Runs before the path filter, so the stamp is checked on every cookie validation, not
            // only on authorize calls.
            await _securityStampValidator.ValidateAsync(context);

            var origin = context.Request.Path;
            // This is a prefix match: requests outside the authorize endpoint keep their cookie
            // without further checks.
            if (!origin.HasValue || !origin.Value.StartsWith(WebConstants.IdentityServerAuthenticationEndpoint))
            {
                return;
            }

            // A principal whose identity is not a ClaimsIdentity has no claims to compare and is
            // accepted as it is.
            var claimIdentity = context.Principal?.Identity as ClaimsIdentity;
            if (claimIdentity == null)
            {
                return;
            }

            var acrDictionary = _acrSplitterService.GetAcrValues(context.Request.Query["acr_values"]);

            // EndsWith narrows the prefix match, so /connect/authorize/callback is not signed out
            // for hostLogin.
            if (_acrSplitterService.GetHostLogin(acrDictionary) && context.Request.Path.Value.EndsWith("connect/authorize"))
            {
                _logger.LogInformation("User is authenticated but hostLogin = true, thus signing current user out.");
                await SignOutAsync(context);
                return;
            }

            // acr_values is parsed a second time here to read its tenant entry.
            var targetPartitionId = GetAcrTenantGlobalId(context.Request.Query["acr_values"]);

            // When no tenant is requested, any partition in the cookie is accepted.
            if (!string.IsNullOrWhiteSpace(targetPartitionId))
            {
                var partitionIds = claimIdentity.FindAll(c => c.Type == "prt_id");
                var isTargetPartitionAlreadyAuthenticated =
                    IsTargetPartitionAlreadyAuthenticated(partitionIds, targetPartitionId);
                if (!isTargetPartitionAlreadyAuthenticated)
                {
                    _logger.LogInformation("User is authenticated in partitions: {p1} but trying to access partition: {p2}, signing him out.", partitionIds, targetPartitionId);
                    await SignOutAsync(context);
                    return;
                }
            }

            // Both flags are checked in turn, and the refresh check parses the query string as the
            // email check may have rewritten it.
            if (ShouldCheckEmailVerifiedStatus(context, claimIdentity)) 
            {
                _logger.LogInformation("Need to go to external IDP again to check user`s email verified status.");
                await SignOutAsync(context);
            }

            if (ShouldRefreshSession(context)) 
            {
                _logger.LogInformation("Need to refresh user`s session.");
                await SignOutAsync(context);
            }
        }

        /// <summary>
        /// Returns true only when the query holds refresh_session equal to "True", ignoring case:
        /// refresh_session=true matches and refresh_session=1 does not. On a match the flag is
        /// removed and the query rebuilt, keeping only the first value of each remaining key, so
        /// a=1&amp;a=2&amp;refresh_session=true becomes ?a=1.
        /// </summary>
        private bool ShouldRefreshSession(CookieValidatePrincipalContext context)
        {
            var queryString = context.Request.QueryString.Value;
            _logger.LogDebug("Original query string: {queryString}", queryString);
            var queryDictionary = QueryHelpers.ParseNullableQuery(queryString);
            if (queryDictionary.IsNullOrEmpty())
            {
                return false;
            }

            if (!queryDictionary.TryGetValue("refresh_session", out var refreshSession))
            {
                return false;
            }
            if (!string.Equals(refreshSession.First(), bool.TrueString, System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            queryDictionary.Remove("refresh_session");
            var modifiedQueryString = QueryHelpers.AddQueryString(string.Empty, queryDictionary.ToDictionary(key => key.Key, val => val.Value.First()));
            context.Request.QueryString = new QueryString(modifiedQueryString);
            _logger.LogDebug("Modified query string: {queryString}", context.Request.QueryString.Value);

            return true;
        }

        /// <summary>
        /// Uses the same parsing and rewrite as ShouldRefreshSession, here for check_email, with
        /// one more condition. An email_verified claim equal to "True", ignoring case, returns
        /// false and leaves the query untouched, while a missing claim counts as unverified.
        /// </summary>
        private bool ShouldCheckEmailVerifiedStatus(CookieValidatePrincipalContext context, ClaimsIdentity claimIdentity)
        {
            var queryString = context.Request.QueryString.Value;
            _logger.LogDebug("Original query string: {queryString}", queryString);
            var queryDictionary = QueryHelpers.ParseNullableQuery(queryString);
            if (queryDictionary.IsNullOrEmpty())
            {
                return false;
            }

            if (!queryDictionary.TryGetValue("check_email", out var checkEmail))
            {
                return false;
            }
            if (!string.Equals(checkEmail.First(), bool.TrueString, System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var claim = claimIdentity.FindFirst(c => c.Type == "email_verified");
            var emailVerified = claim?.Value;
            if (string.Equals(emailVerified, bool.TrueString, System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            queryDictionary.Remove("check_email");
            var modifiedQueryString = QueryHelpers.AddQueryString(string.Empty, queryDictionary.ToDictionary(key => key.Key, val => val.Value.First()));
            context.Request.QueryString = new QueryString(modifiedQueryString);
            _logger.LogDebug("Modified query string: {queryString}", context.Request.QueryString.Value);

            return true;
        }

        /// <summary>
        /// Compares ignoring case, so a target ABC matches a claim abc. With no prt_id claims it
        /// returns true only for a null target. ValidatePrincipal never passes a null target, so
        /// there an empty claim set means not authenticated.
        /// </summary>
        private static bool IsTargetPartitionAlreadyAuthenticated(IEnumerable<Claim> partitionIdsFromCookie, string targetPartitionId)
        {
            if (partitionIdsFromCookie.IsNullOrEmpty())
            {
                return targetPartitionId == null;
            }

            return partitionIdsFromCookie.Any(p =>
                string.Equals(targetPartitionId, p?.Value, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns the tenant entry of acr_values, or null when the parser yields no dictionary or
        /// no such key.
        /// </summary>
        private string GetAcrTenantGlobalId(string acrParameter)
        {
            var acrDictionary = _acrSplitterService.GetAcrValues(acrParameter);
            if (acrDictionary != null && acrDictionary.TryGetValue("tenant", out var tenantId))
            {
                return tenantId;
            }
            return null;
        }

        /// <summary>
        /// Rejecting drops the principal from the current request, and the sign-in manager then
        /// signs the user out.
        /// </summary>
        private async Task SignOutAsync(CookieValidatePrincipalContext context)
        {
            context.RejectPrincipal();
            await _signInManager.SignOutAsync();
        }
    }
}
