/*
 * Adds an IsLocal test to the web host environment that is true for three named environments.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

namespace UiPath.TestManagementHub.WebAPI;

public static class WebHostEnvironmentExtensions
{
    /// <summary>
    /// IsEnvironment ignores case, so "development" also matches.
    /// </summary>
    public static bool IsLocal(this IWebHostEnvironment hostEnvironment) =>
        hostEnvironment.IsEnvironment("Local")
        || hostEnvironment.IsEnvironment("Development")
        || hostEnvironment.IsEnvironment("AlphaDevTenant");
}
