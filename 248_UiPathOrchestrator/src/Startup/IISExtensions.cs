/*
 * Sets IIS server options: no automatic Windows authentication, no request body size limit (null)
 * and synchronous I/O allowed.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.Orchestrator.Startup
{
    public static class IISExtensions
    {
        public static IServiceCollection ConfigureIISOptions(this IServiceCollection services)
        {
            services.Configure<IISServerOptions>(iis =>
            {
                iis.AutomaticAuthentication = false;
                iis.MaxRequestBodySize = null;
                iis.AllowSynchronousIO = true;
            });
            return services;
        }
    }
}
