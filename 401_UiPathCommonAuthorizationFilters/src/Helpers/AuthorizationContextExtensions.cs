using Microsoft.AspNetCore.Http;
using UiPath.Common.Authorization.Abstractions;

namespace UiPath.Common.Authorization.Helpers;

/// <summary>
/// Keeps the request's authorization context in its items.
/// </summary>
public static class AuthorizationContextExtensions
{
    private static readonly object ItemKey = typeof(AuthorizationContext);

    /// <returns>the context, or null when no filter has created one yet</returns>
    public static AuthorizationContext GetAuthorizationContext(this HttpContext httpContext)
    {
        return httpContext.Items.TryGetValue(ItemKey, out var context) ? context as AuthorizationContext : null;
    }

    public static AuthorizationContext InitializeAuthorizationContext(this HttpContext httpContext)
    {
        var context = new AuthorizationContext();
        httpContext.Items[ItemKey] = context;
        return context;
    }
}
