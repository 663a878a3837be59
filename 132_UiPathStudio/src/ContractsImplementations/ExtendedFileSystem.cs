/*
 * Exposes the usual file-system facade over one concrete FileSystem and sends item-level
 * operations to the IFileSystemOperations services registered in a service repository. Those
 * services are reached through a FileSystemServiceSelector. The constructor registers
 * DefaultFileSystemOperationsImpl so at least that handler is present from the start. Access
 * requests are passed to every service that can handle the path, and their results are combined.
 * Delete, move and trash are handed to the selector. Registering or unregistering an operations
 * service recomputes HasDefaultFileSystemOperations and raises OnFileSystemOperationsChanged. The
 * Directory, DirectoryInfo, File, FileInfo and Path members are built on first use and then
 * cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Shared;
using UiPath.Shared.Events;

namespace UiPath.Studio.ContractsImplementations
{
    public class ExtendedFileSystem : IExtendedFileSystem, IFileSystemAccessNotification, IFileSystemOperationsInfo,
        IServiceRepository, IExtendedFileSystemBase
    {
        private readonly IServiceRepository _serviceRepository;
        private readonly FileSystemServiceSelector _serviceSelector;

        private readonly Lazy<ExtendedDriveInfoFactory> driveInfoFactory;
        private DirectoryBase _directory;
        private ExtendedDirectoryInfoFactory _directoryInfoFactory;
        private FileBase _file;
        private ExtendedFileInfoFactory _fileInfoFactory;
        private PathBase _path;
        /// <summary>
        /// Field initializers run before the constructor body, so the lazy drive factory and the
        /// default operations service both receive this same instance.
        /// </summary>
        private FileSystem _fileSystem = new FileSystem();

        public ExtendedFileSystem(IServiceRepository serviceRepository)
        {
            _serviceRepository = serviceRepository ?? throw new ArgumentNullException(nameof(serviceRepository));
            driveInfoFactory = new Lazy<ExtendedDriveInfoFactory>(() => new ExtendedDriveInfoFactory(_fileSystem));
            _serviceSelector = new FileSystemServiceSelector(_serviceRepository);
            // Going through this class's own RegisterService, not the repository directly, also
            // sets HasDefaultFileSystemOperations.
            this.RegisterService<IFileSystemOperations>(new DefaultFileSystemOperationsImpl(_fileSystem),
                ServicePriority.Default);
        }

        public IDirectory Directory =>
            _directory ?? (_directory = new ExtendedDirectory(_fileSystem, _serviceSelector));

        /// <summary>
        /// Building this factory reads Directory, so it also creates the cached ExtendedDirectory
        /// that routes through the selector, and shares it.
        /// </summary>
        public IDirectoryInfoFactory DirectoryInfo =>
            _directoryInfoFactory ?? (_directoryInfoFactory =
                new ExtendedDirectoryInfoFactory(_fileSystem, Directory));

        public IDriveInfoFactory DriveInfo => driveInfoFactory.Value;

        public IFileSystemWatcherFactory FileSystemWatcher => _fileSystem.FileSystemWatcher;

        public IFile File =>
            _file ?? (_file = new FileWrapper(_fileSystem));

        public IFileInfoFactory FileInfo => _fileInfoFactory ?? (_fileInfoFactory =
                                                new ExtendedFileInfoFactory(_fileSystem, File));

        public IFileStreamFactory FileStream => _fileSystem.FileStream;

        public IFileVersionInfoFactory FileVersionInfo => _fileSystem.FileVersionInfo;

        public IPath Path => _path ?? (_path = new PathWrapper(_fileSystem));

        public bool HasDefaultFileSystemOperations { get; private set; }

        public event EventHandler<BeginAccessEventArgs> OnBeginAccess;
        public event EventHandler<FileSystemInfoBase> OnEndAccess;
        public event EventHandler<ValueTuple<FileSystemInfoBase, FileSystemInfoBase>> OnFileSystemItemMoved;

        public async Task<IBeginAccessResult> BeginAccessAsync(IBeginAccessArgs args)
        {
            // The combined result starts as Write and is later replaced only by a service mode
            // whose enum value is greater.
            var accessResult = new BeginAccessResult
            {
                AccessMode = AccessMode.Write
            };
            var path = args.Path;
            try
            {
                // The first capable service sees path as it was passed in; each later one gets
                // path.Refresh() first, so it sees the item's state as left by the services before
                // it.
                var allowRefresh = false;
                foreach (var service in _serviceSelector.EnumerateRegisteredServices<IFileSystemOperations>())
                {
                    if (await service.CanHandleAsync(path))
                    {
                        if (allowRefresh)
                            path.Refresh();
                        var serviceResult = await service.BeginAccessAsync(args);
                        // Cancellation stops the loop at once and ends access on all capable
                        // services, so no later service is asked.
                        if (serviceResult.IsCanceled)
                        {
                            accessResult.Cancel();
                            await EndAccessAsync(args.ToEndAccessArgs());
                            break;
                        }

                        // Keeps the larger enum value. If the result is Write and a service
                        // returns a mode with a greater value, that mode replaces it; an equal or
                        // smaller value leaves Write in place.
                        accessResult.AccessMode =
                            serviceResult?.AccessMode > accessResult.AccessMode
                                ? serviceResult.AccessMode
                                : accessResult.AccessMode;
                        allowRefresh = true;
                    }
                }
            }
            catch (Exception)
            {
                // When a service throws, access is ended on every capable service before the
                // exception is rethrown, and OnBeginAccess is not raised.
                await EndAccessAsync(args.ToEndAccessArgs());
                throw;
            }

            // This is raised after a cancellation too, and then carries the canceled result.
            OnBeginAccess?.Invoke(this, new BeginAccessEventArgs(path, accessResult));
            return accessResult;
        }

        public bool CanHandle(FileSystemInfoBase path) => true;

        public Task<bool> CanHandleAsync(FileSystemInfoBase path) => Task.FromResult(true);

        /// <summary>
        /// The selector picks the handling service(s) for the path; this class does no file work
        /// itself.
        /// </summary>
        public void Delete(FileSystemInfoBase path) =>
            _serviceSelector.Execute<IFileSystemOperations>(path, s => s.Delete(path));

        public async Task DeleteAsync(FileSystemInfoBase path) =>
            await _serviceSelector.ExecuteAsync<IFileSystemOperations>(path, async s => await s.DeleteAsync(path));

        public async Task EndAccessAsync(IEndAccessArgs args)
        {
            // Every capable service is told, as in BeginAccessAsync, and OnEndAccess is raised
            // only after all of them have finished.
            foreach (var service in _serviceSelector.EnumerateRegisteredServices<IFileSystemOperations>())
                if (await service.CanHandleAsync(args.Path))
                    await service.EndAccessAsync(args);

            OnEndAccess?.Invoke(this, args.Path);
        }

        public IEnumerable<IIsEditingAllowedResult> IsEditingAllowed(FileSystemInfoBase path)
        {
            // Combines the verdicts of all services the selector returns for the path into one
            // sequence; a caller must inspect each result.
            return _serviceSelector.EnumerateFileSystemServicesOfType<IFileSystemOperations>(path)
                .SelectMany(s => s.IsEditingAllowed(path));
        }

        public void Move(FileSystemInfoBase from, FileSystemInfoBase to)
        {
            // The moved event is raised only after Execute returns, so a move that throws produces
            // no event.
            _serviceSelector.Execute<IFileSystemOperations>(from, s => s.Move(from, to));
            OnFileSystemItemMoved?.SafeInvoke(this, (from, to));
        }

        public async Task MoveAsync(FileSystemInfoBase from, FileSystemInfoBase to)
        {
            await _serviceSelector.ExecuteAsync<IFileSystemOperations>(from, async s => await s.MoveAsync(from, to));
            OnFileSystemItemMoved?.SafeInvoke(this, (from, to));
        }

        public void SendToTrash(FileSystemInfoBase fileInfo) =>
            _serviceSelector.Execute<IFileSystemOperations>(fileInfo, s => s.SendToTrash(fileInfo));

        public IEnumerable<ServiceType> EnumerateRegisteredServices<ServiceType>() where ServiceType : class
            => _serviceRepository.EnumerateRegisteredServices<ServiceType>();

        /// <summary>
        /// Besides registering, this keeps HasDefaultFileSystemOperations up to date whenever the
        /// service is an IFileSystemOperations.
        /// </summary>
        public void RegisterService<ServiceType>(ServiceType service, ServicePriority priority = ServicePriority.Default)
            where ServiceType : class
        {
            _serviceRepository.RegisterService(service, priority);
            if (service is IFileSystemOperations)
                UpdateHasDefaultFileSystemOperations();
        }

        public void UnregisterService<ServiceType>(ServiceType service) where ServiceType : class
        {
            _serviceRepository.UnregisterService(service);
            if (service is IFileSystemOperations)
                UpdateHasDefaultFileSystemOperations();
        }

        public event EventHandler OnFileSystemOperationsChanged;

        /// <summary>
        /// Updates <see cref="HasDefaultFileSystemOperations"/> based on the current <see cref="IFileSystemOperations"/> registered services.
        /// </summary>
        private void UpdateHasDefaultFileSystemOperations()
        {
            // True only when the first service the repository enumerates is the default
            // implementation. Registering another operations service that the repository lists
            // ahead of it sets this to false; unregistering that service sets it back to true.
            HasDefaultFileSystemOperations = _serviceRepository
                    .EnumerateRegisteredServices<IFileSystemOperations>().FirstOrDefault() is
                DefaultFileSystemOperationsImpl;
            OnFileSystemOperationsChanged?.SafeInvoke(this);
        }
    }
}
