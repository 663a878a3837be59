using Microsoft.Extensions.DependencyInjection;
using UiPath.CoreIpc;
using UiPath.Service.Api;

namespace UiPath.Service.Core
{
    /// <summary>
    /// The robot services that the user's host (part 106) runs itself when no robot service is
    /// installed, and the endpoints it serves them on.
    /// </summary>
    public static class UserHostRegistration
    {
        /// <summary>The robot service's own services with the attended and settings operations of its pipe (the service's, or the user's process's).</summary>
        public static IServiceCollection AddFrameworkRobotServices(this IServiceCollection services) =>
            services.AddCoreRobotServices()
                .AddSingleton<IAttendedService, AttendedService>()
                .AddSingleton<ISettingsOperations, SettingsOperations>();

        /// <summary>The attended service's endpoint on the robot services pipe, with its callbacks to the user's host.</summary>
        public static ServiceHostBuilder AddAttendedServiceEndpoint(this ServiceHostBuilder host) =>
            host.AddEndpoint<IAttendedService, IAttendedEvents>();

        /// <summary>The robot's settings operations, for the user's clients.</summary>
        public static ServiceHostBuilder AddSettingsEndpoint(this ServiceHostBuilder host) =>
            host.AddEndpoint<ISettingsOperations>();

        /// <summary>
        /// The sign-in's own endpoint on the pipe: adds nothing, as the user's sign-in is served by
        /// the user operations' endpoint on the same pipe.
        /// </summary>
        public static ServiceHostBuilder AddOidcEndpoint(this ServiceHostBuilder host, string pipeName) => host;
    }
}
