/*
 * Parses OpenID Connect acr_values strings and URL query strings into dictionaries and reads
 * tenant and host-login hints from them. GetAcrValues is the core parser reused by the return-URL
 * and partition-id helpers; its failures are logged and turned into empty results instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using UiPath.IdentityServer.Application.Services.Interfaces;

namespace UiPath.IdentityServer.Application.Services
{
    public class UrlSplitterService : IUrlSplitterService
    {
        private readonly ILogger<UrlSplitterService> _logger;

        public UrlSplitterService(ILogger<UrlSplitterService> logger)
        {
            _logger = logger;
        }

        public IDictionary<string, string> GetAcrValues(string acrString)
        {
            if (string.IsNullOrWhiteSpace(acrString))
            {
                return new Dictionary<string, string>();
            }

            try
            {
                // Splits on spaces, then each item once at its first colon, so "tenant:abc
                // hostlogin:true" gives tenant=abc and hostlogin=true, and "a:b:c" gives a=b:c. An
                // item with no value, such as "tenant" or "tenant:", or a repeated key throws into
                // the catch, so the whole result is empty.
                return acrString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList()
                    .Select(item => item.Split(new[] { ':' }, 2, StringSplitOptions.RemoveEmptyEntries))
                    .ToDictionary(s => s[0], s => s[1]);
            }
            catch
            {
                _logger.LogWarning("Error parsing acr values {acrString}", acrString);
                return new Dictionary<string, string>();
            }
        }

        public IDictionary<string, string> GetAcrValuesFromReturnUrl(string returnUrl)
        {
            try
            {
                // A null returnUrl throws inside GetQueryStringParameters and also ends in the
                // catch below.
                var parameters = GetQueryStringParameters(returnUrl);

                if (!parameters.TryGetValue("acr_values", out var acrString))
                {
                    return new Dictionary<string, string>();
                }

                return GetAcrValues(acrString);
            }
            catch
            {
                _logger.LogWarning("Error parsing acr values {returnUrl}", returnUrl);
                return new Dictionary<string, string>();
            }
        }

        public Dictionary<string, StringValues> GetQueryStringParameters(string returnUrl)
        {
            // Everything up to and including the first '?' is dropped, so a full URL and a bare
            // query string both work; ParseNullableQuery returns null when it finds no parameters.
            var index = returnUrl.IndexOf('?');
            if (index >= 0)
            {
                returnUrl = returnUrl.Substring(index + 1);
            }

            return QueryHelpers.ParseNullableQuery(returnUrl);
        }

        /// <summary>
        /// A missing key gives an empty string; a present key gives its first value.
        /// </summary>
        public string GetFirstQueryStringValue(string key, Dictionary<string, StringValues> parameters)
        {
            if (parameters.TryGetValue(key, out var values))
            {
                return values.FirstOrDefault();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the tenant acr value only when it parses as a Guid; a missing acr_values key, a
        /// missing tenant entry or non-Guid text gives null.
        /// </summary>
        public Guid? GetPartitionIdFromAcrQueryString(Dictionary<string, StringValues> queryStrings)
        {
            if (!queryStrings.TryGetValue("acr_values", out var acrString))
            {
                return null;
            }

            var acrValues = GetAcrValues(acrString);

            if (acrValues.TryGetValue("tenant", out var partitionIdString) && Guid.TryParse(partitionIdString, out var partitionId))
            {
                return partitionId;
            }

            return null;
        }

        /// <summary>
        /// A null dictionary, a missing hostlogin entry or text that bool.TryParse rejects all give
        /// false; "true" in any letter case gives true.
        /// </summary>
        public bool GetHostLogin(IDictionary<string, string> acrValues)
        {
            if (acrValues != null && acrValues.TryGetValue("hostlogin", out var hostlogin))
            {
                if (bool.TryParse(hostlogin, out var value))
                {
                    return value;
                }
            }

            return false;
        }
    }
}
