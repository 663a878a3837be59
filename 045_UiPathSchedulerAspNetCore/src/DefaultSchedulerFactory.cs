/*
 * Resolves scheduler instances by schedule type name. The name is looked up in the named
 * SchedulerFactoryOptions filled by AddScheduler, and the registered type is then taken from the
 * root service provider, where AddScheduler adds it as a singleton.
 */
using System;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.AspNetCore
{
    public class DefaultSchedulerFactory : ISchedulerFactory
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IOptionsMonitor<SchedulerFactoryOptions> _optionsMonitor;
        public DefaultSchedulerFactory(IServiceProvider serviceProvider, IOptionsMonitor<SchedulerFactoryOptions> optionsMonitor)
        {
            _serviceProvider = serviceProvider;
            _optionsMonitor = optionsMonitor;
        }
        public Type GetSchedulerType(string scheduleType, bool throwNotRegistered = true)
        {
            var resolved = _optionsMonitor.Get("SchedulerFactoryOptions")
                .TryResolveType(scheduleType, out var registeredType);
            if (!resolved && throwNotRegistered)
            {
                // This is thrown without a message. With throwNotRegistered false, the method
                // returns null instead.
                throw new NotSupportedException();
            }
            return registeredType;
        }
        public IScheduler Create(string scheduleType)
        {
            var registeredType = GetSchedulerType(scheduleType);
            return _serviceProvider.GetRequiredService(registeredType) as IScheduler;
        }
    }
}
