/*
 * Declares helpers that read values out of a return URL: its query string as a StringValues
 * dictionary, acr values parsed into a string dictionary, the first value of one query key, a
 * nullable Guid from the query parameters, and a host-login flag from acr values.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Primitives;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IUrlSplitterService
    {
        IDictionary<string, string> GetAcrValues(string acrString);

        IDictionary<string, string> GetAcrValuesFromReturnUrl(string returnUrl);

        string GetFirstQueryStringValue(string key,
            Dictionary<string, StringValues> parameters);

        Guid? GetPartitionIdFromAcrQueryString(Dictionary<string, StringValues> queryStrings);

        Dictionary<string, StringValues> GetQueryStringParameters(string returnUrl);

        bool GetHostLogin(IDictionary<string, string> acrValues);
    }
}
