/*
 * Extension methods classify an incoming ASP.NET Core request by its leading path segment,
 * ignoring case.
 */
using System;
using Microsoft.AspNetCore.Http;

namespace UiPath.Orchestrator.Web.Common.Extensions;

public static class HttpRequestExtensions
{
    public static bool IsNugetEndpoint(this HttpRequest request)
    {
        // Matches whole segments, so "/NuGet/v3" qualifies but "/nugetfeed" does not.
        return request.Path.StartsWithSegments("/nuget", StringComparison.OrdinalIgnoreCase);
    }

    public static bool IsSignalREndpoint(this HttpRequest request)
    {
        return request.Path.StartsWithSegments("/signalr", StringComparison.OrdinalIgnoreCase);
    }
}
