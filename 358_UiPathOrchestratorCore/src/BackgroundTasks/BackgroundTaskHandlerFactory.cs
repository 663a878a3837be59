using System;
using Castle.Windsor;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.ComponentResolution;

namespace UiPath.Orchestrator.Core.BackgroundTasks
{
    /// <summary>
    /// Gives the task handlers registered in the container, by their registration name.
    /// </summary>
    public class BackgroundTaskHandlerFactory : IBackgroundTaskHandlerFactory
    {
        private readonly IWindsorContainer _container;

        public BackgroundTaskHandlerFactory(IWindsorContainer container)
        {
            _container = container;
        }

        public Type GetHandlerRegisteredType(ComponentResolutionArgs args, bool throwNotRegistered = true)
        {
            var type = _container.Kernel.GetHandler(args.Name)?.ComponentModel.Implementation;
            if (type == null && throwNotRegistered)
            {
                throw new NotSupportedException($"A handler for {args.Name} was not registered");
            }

            return type;
        }

        public IBackgroundTaskHandler Create(ComponentResolutionArgs args) => ResolveHandler(args.Name);

        /// <summary>
        /// The handler registered under the name; null when there is none.
        /// </summary>
        protected virtual IBackgroundTaskHandler ResolveHandler(string componentRegistrationName)
            => _container.Kernel.HasComponent(componentRegistrationName)
                ? _container.Resolve<object>(componentRegistrationName) as IBackgroundTaskHandler
                : null;
    }
}
