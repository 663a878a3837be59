/*
 * Maps a component name to the handler type recorded in the named
 * BackgroundTaskHandlerFactoryOptions, then resolves an instance of that type from dependency
 * injection. Create uses the provider carried in the resolution args when there is one, and
 * otherwise the provider this factory was built with.
 */
using System;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.ComponentResolution;

namespace UiPath.Scheduler.AspNetCore
{
    public class DefaultBackgroundTaskHandlerFactory : IBackgroundTaskHandlerFactory
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IOptionsMonitor<BackgroundTaskHandlerFactoryOptions> _optionsMonitor;
        public DefaultBackgroundTaskHandlerFactory(IServiceProvider serviceProvider, IOptionsMonitor<BackgroundTaskHandlerFactoryOptions> optionsMonitor)
        {
            _serviceProvider = serviceProvider;
            _optionsMonitor = optionsMonitor;
        }

        public Type GetHandlerRegisteredType(ComponentResolutionArgs args, bool throwNotRegistered = true)
        {
            // This name must match the one SchedulerServiceBuilder.AddTaskHandler passes to
            // Services.Configure, or the lookup sees an empty map.
            var handlerTypeIsRegistered = _optionsMonitor.Get("BackgroundTaskHandlerFactoryOptions")
                .TryResolveType(args.Name, out var registeredType);
            if (!handlerTypeIsRegistered && throwNotRegistered)
            {
                throw new NotSupportedException($"A handler for {args.Name} was not registered");
            }
            // When the name is not found and throwing is turned off, the out parameter is null, so
            // null is returned.
            return registeredType;
        }
        public IBackgroundTaskHandler Create(ComponentResolutionArgs args)
        {
            var registeredType = GetHandlerRegisteredType(args);
            return (args.ServiceProvider ?? _serviceProvider).GetRequiredService(registeredType) as IBackgroundTaskHandler;
        }
    }
}
