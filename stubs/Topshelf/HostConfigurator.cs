// Stand-in for the Topshelf service-hosting library: what a host is told about its service.
using System;
using Topshelf.Runtime;

namespace Topshelf.HostConfigurators
{
    public class HostConfigurator
    {
        public string Description { get; private set; }

        public string DisplayName { get; private set; }

        public string ServiceName { get; private set; }

        /// <summary>The account the installed service runs under.</summary>
        public string Account { get; private set; }

        public bool StartsAutomaticallyDelayed { get; private set; }

        public bool ShutdownEnabled { get; private set; }

        /// <summary>What the installed service does with an unhandled exception; the console host only keeps it.</summary>
        public UnhandledExceptionPolicyCode UnhandledExceptionPolicy { get; set; }

        internal Action<Exception> ExceptionCallback { get; private set; }

        internal IServiceRunner Runner { get; private set; }

        public void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class
        {
            var service = new ServiceConfigurator<T>();
            configure(service);
            Runner = service;
        }

        public void SetDescription(string description) => Description = description;

        public void SetDisplayName(string displayName) => DisplayName = displayName;

        public void SetServiceName(string serviceName) => ServiceName = serviceName;

        public void RunAsLocalSystem() => Account = "LocalSystem";

        public void RunAsLocalService() => Account = "LocalService";

        public void StartAutomaticallyDelayed() => StartsAutomaticallyDelayed = true;

        public void EnableShutdown() => ShutdownEnabled = true;

        /// <summary>Told of an exception thrown while the service starts or stops.</summary>
        public void OnException(Action<Exception> callback) => ExceptionCallback = callback;
    }

    internal interface IServiceRunner
    {
        bool Start(HostControl hostControl);

        bool Stop(HostControl hostControl);
    }

    /// <summary>How the service is made, started and stopped; it is made when it first starts.</summary>
    public class ServiceConfigurator<T> : IServiceRunner where T : class
    {
        private Func<T> _factory;
        private Func<T, HostControl, bool> _start;
        private Func<T, HostControl, bool> _stop;
        private T _service;

        internal Action<T, HostControl> Shutdown { get; private set; }

        public void ConstructUsing(Func<T> factory) => _factory = factory;

        public void WhenStarted(Func<T, HostControl, bool> start) => _start = start;

        public void WhenStopped(Func<T, HostControl, bool> stop) => _stop = stop;

        public void WhenShutdown(Action<T, HostControl> shutdown) => Shutdown = shutdown;

        bool IServiceRunner.Start(HostControl hostControl)
        {
            _service = _factory();
            return _start(_service, hostControl);
        }

        bool IServiceRunner.Stop(HostControl hostControl) => _stop(_service, hostControl);
    }
}
