/*
 * Runs the optional configure action on a new SchedulerServiceBuilder, then always completes it so
 * the default registrations are added.
 */
using System;

using UiPath.Scheduler.AspNetCore.Extensions;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class SchedulerDependencyInjectionExtensions
    {
        public static IServiceCollection AddScheduler(this IServiceCollection services, Action<ISchedulerServiceBuilder> configureScheduler)
        {
            var schedulerBuilder = new SchedulerServiceBuilder(services);
            configureScheduler?.Invoke(schedulerBuilder);
            schedulerBuilder.Complete();
            return services;
        }
    }
}
