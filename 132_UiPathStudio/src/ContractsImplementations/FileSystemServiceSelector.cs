using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.FileSystem;

namespace UiPath.Studio.ContractsImplementations
{
    /// <summary>
    /// Picks, among the registered file-system handlers (in the repository's order), the ones that take a path;
    /// an operation runs on the first of them.
    /// </summary>
    internal class FileSystemServiceSelector
    {
        private readonly IServiceRepository _serviceRepository;

        public FileSystemServiceSelector(IServiceRepository serviceRepository)
        {
            _serviceRepository = serviceRepository;
        }

        public IEnumerable<ServiceType> EnumerateRegisteredServices<ServiceType>() where ServiceType : class
            => _serviceRepository.EnumerateRegisteredServices<ServiceType>();

        public IEnumerable<ServiceType> EnumerateFileSystemServicesOfType<ServiceType>(FileSystemInfoBase path)
            where ServiceType : class, IFileSystemOperations
            => EnumerateRegisteredServices<ServiceType>().Where(s => s.CanHandle(path));

        public void Execute<ServiceType>(FileSystemInfoBase path, Action<ServiceType> operation)
            where ServiceType : class, IFileSystemOperations
            => operation(EnumerateFileSystemServicesOfType<ServiceType>(path).FirstOrDefault()
                         ?? throw new NotSupportedException($"No file system service handles '{path.FullName}'."));

        public async Task ExecuteAsync<ServiceType>(FileSystemInfoBase path, Func<ServiceType, Task> operation)
            where ServiceType : class, IFileSystemOperations
        {
            foreach (var service in EnumerateRegisteredServices<ServiceType>())
            {
                if (await service.CanHandleAsync(path))
                {
                    await operation(service);
                    return;
                }
            }

            throw new NotSupportedException($"No file system service handles '{path.FullName}'.");
        }
    }
}
