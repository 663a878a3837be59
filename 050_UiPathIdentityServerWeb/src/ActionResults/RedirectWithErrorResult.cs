/*
 * Builds redirect results that send the browser to a UI page with error details added as query
 * parameters. Each constructor fills a parameter dictionary. QueryHelpers.AddQueryString then
 * escapes each value and appends it with '?' or '&' as the page URL needs, and the result replaces
 * the Url set by the base constructor.
 */
using IdentityServer4.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Web.ActionResults
{
    public class RedirectWithErrorResult : RedirectResult
    {
        public UiErrorCode ErrorCode { get; }

        /// <summary>
        /// Query key under which the trace id is sent.
        /// </summary>
        public const string TraceIdKey = "traceId";

        public RedirectWithErrorResult(string uiPage, UiErrorCode errorCode, string returnUrl, string failedLoginRedirectUrl, string traceId) : base(uiPage)
        {
            // The enum is cast to its integer, so UserIsLockedOut yields errorCode=214.
            var parameters = new Dictionary<string, string>
            {
                { "errorCode", ((int)errorCode).ToString("d") }
            };
            // Only null skips returnUrl, so an empty string is still added, unlike the two values
            // below.
            if (returnUrl != null)
            {
                parameters.Add("returnUrl", returnUrl);
            }
            if (!failedLoginRedirectUrl.IsNullOrEmpty())
            {
                parameters.Add("failedLoginRedirectUrl", failedLoginRedirectUrl);
            }
            if (!traceId.IsNullOrEmpty())
            {
                parameters.Add(TraceIdKey, traceId);
            }

            Url = QueryHelpers.AddQueryString(uiPage, parameters);
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Passes a caller-supplied code string and error id through unchanged, with no optional
        /// parameters.
        /// </summary>
        public RedirectWithErrorResult(
            string uiPage,
            string errorCode,
            string errorId) : base(uiPage)
        {
            var parameters = new Dictionary<string, string>
            {
                { "errorCode", errorCode },
                { "errorId", errorId }
            };

            Url = QueryHelpers.AddQueryString(uiPage, parameters);
        }
     }
}
