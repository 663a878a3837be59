using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using UiPath.Orchestrator.Core.Communication;

namespace UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility;

/// <summary>
/// Joins the long-polling endpoint to a web host. The host registers the data protection, the
/// feature checker and the robot authenticator; with a Redis connector registered, messages go
/// through Redis to every instance, else they stay in this one.
/// </summary>
public static class AspNetSignalRCompatibilityExtensions
{
    /// <summary>
    /// The connection path that the negotiate reply names.
    /// </summary>
    public const string ConnectionPath = "/signalr/hubs/signalr";

    public static IServiceCollection AddAspNetSignalRCompatibility(this IServiceCollection services)
    {
        services.AddOptions<AspNetSignalRCompatibilityOptions>();
        services.TryAddSingleton<MessageBus>(provider => provider.GetService<IRedisConnector>() is { } redis
            ? new RedisMessageBus(redis)
            : new DefaultMessageBus());
        return services;
    }

    public static IApplicationBuilder UseAspNetSignalRCompatibility(this IApplicationBuilder app) =>
        app.Map(ConnectionPath, branch => branch.UseMiddleware<AspNetSignalRCompatibilityMiddleware>());
}
