/*
 * Registers a subscriber registrar as a singleton under ISubscriberRegistrar; repeated calls add
 * further registrations rather than replacing earlier ones.
 */
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.TestManagementHub.Common.Messaging
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddEventHandler<T>(this IServiceCollection services)
            where T : class, ISubscriberRegistrar
            => services.AddSingleton<ISubscriberRegistrar, T>();
    }
}
