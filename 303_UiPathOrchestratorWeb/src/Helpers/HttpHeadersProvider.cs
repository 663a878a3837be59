/*
 * Reads request header values from the current HTTP context and tests whether the Authorization
 * header holds a bearer token.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;
using UiPath.Orchestrator.Core.Web;

namespace UiPath.Orchestrator.Web.Helpers;

public class HttpHeadersProvider : IHttpHeadersProvider
{
    private readonly IHttpContextAccessor _httpContextAccessor;

    public HttpHeadersProvider(IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
    }

    public string GetValue(string headerName)
    {
        var headers = _httpContextAccessor.HttpContext?.Request.Headers;
        // This is null only when there is no current HTTP context; a missing header gives an empty
        // value, which converts to a null string below.
        var hasValue = headers?[headerName];

        if (!hasValue.HasValue)
            return null;

        return (string)hasValue.GetValueOrDefault();
    }

    public bool HasBearerAuthorization()
    {
        var authorizationHeader = GetValue(HeaderNames.Authorization);

        // Case-insensitive prefix test: "bearer abc" passes, while a missing or whitespace-only
        // header gives false.
        return !string.IsNullOrWhiteSpace(GetValue(HeaderNames.Authorization)) && authorizationHeader.StartsWith("Bearer", System.StringComparison.OrdinalIgnoreCase);
    }
}
