/*
 * Adds basic-auth middleware to the request pipeline when Swagger protection is on, passing the
 * configured username and password as its constructor arguments; otherwise the pipeline is left
 * unchanged.
 */
using Microsoft.AspNetCore.Builder;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.WebAPI;

public static class SwaggerAuthorizeExtensions
{
    public static IApplicationBuilder UseSwaggerAuthorized(this IApplicationBuilder builder,
        SwaggerDocConfiguration configuration)
    {
        // If protection is disabled, just return the builder
        return configuration.Protected
            ? builder.UseMiddleware<SwaggerBasicAuthMiddleware>(configuration.Username, configuration.Password)
            : builder;
    }
}
