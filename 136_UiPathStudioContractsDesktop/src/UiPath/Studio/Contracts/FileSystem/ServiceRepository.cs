using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The order in which the file-system services registered with the extended file system are asked.
    /// </summary>
    public enum ServicePriority
    {
        Low,
        Default,
        High
    }

    /// <summary>
    /// A service that registers itself with the service repositories at the given priority and
    /// removes itself again.
    /// </summary>
    public interface IServiceRepositoryRegistration
    {
        void Register(ServicePriority priority);

        void Unregister();
    }
}

namespace UiPath.Studio.Contracts.FileSystem
{
    /// <summary>
    /// The services registered with the extended file system, by type.
    /// </summary>
    public interface IServiceRepository
    {
        IEnumerable<ServiceType> EnumerateRegisteredServices<ServiceType>() where ServiceType : class;

        void RegisterService<ServiceType>(ServiceType service, ServicePriority priority = ServicePriority.Default)
            where ServiceType : class;

        void UnregisterService<ServiceType>(ServiceType service) where ServiceType : class;
    }

    /// <summary>
    /// The services by type, the higher priority first, then in the order they were registered.
    /// </summary>
    public class ServiceRepository : IServiceRepository
    {
        private readonly List<(object Service, ServicePriority Priority)> _services = new List<(object, ServicePriority)>();

        public IEnumerable<ServiceType> EnumerateRegisteredServices<ServiceType>() where ServiceType : class
        {
            lock (_services)
                return _services.Where(s => s.Service is ServiceType).OrderByDescending(s => s.Priority)
                    .Select(s => (ServiceType)s.Service).ToList();
        }

        public void RegisterService<ServiceType>(ServiceType service, ServicePriority priority = ServicePriority.Default)
            where ServiceType : class
        {
            lock (_services)
                _services.Add((service ?? throw new ArgumentNullException(nameof(service)), priority));
        }

        public void UnregisterService<ServiceType>(ServiceType service) where ServiceType : class
        {
            lock (_services)
                _services.RemoveAll(s => ReferenceEquals(s.Service, service));
        }
    }
}
