/*
 * Route data helpers that read the tenant and controller names from route values.
 */
using Microsoft.AspNetCore.Routing;

namespace UiPath.Orchestrator.Web.Helpers;

public static class RouteDataExtensions
{
    public static string GetTenantName(this RouteData routeData)
    {
        routeData.Values.TryGetValue("tenant", out var result);

        // A missing tenant gives an empty string; a non-string value gives null.
        return (result ?? string.Empty) as string;
    }

    public static string GetControllerName(this RouteData routeData)
    {
        return (string)routeData.Values["controller"];
    }
}
