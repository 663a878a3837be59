/*
 * Checks for the IntegrationTests environment name using an exact, case-sensitive comparison.
 */
using Microsoft.Extensions.Hosting;

namespace UiPath.IdentityServer.Web.Extensions
{
    public static class HostingEnvironmentExtensions
    {
        public static bool IsIntegrationTests(this IHostEnvironment hostingEnvironment)
        {
            return hostingEnvironment.EnvironmentName == "IntegrationTests";
        }        
    }
}
