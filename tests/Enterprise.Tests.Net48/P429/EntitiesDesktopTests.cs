using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Entities.Desktop.Installer.Models;
using UiPath.Studio.Entities.Desktop.Installer.Services;
using Xunit;

namespace Enterprise.Tests.P429
{
    public class EntitiesDesktopTests
    {
        [Fact]
        public void A_namespace_is_dotted_identifiers_and_the_first_fault_decides()
        {
            var validator = new NamespaceValidator();

            Assert.Equal(NamespaceError.Valid, validator.Validate("Company.Entities_2"));
            Assert.Equal(NamespaceError.Empty, validator.Validate("  "));
            Assert.Equal(NamespaceError.InvalidIdentifier, validator.Validate("Company..Entities"));
            Assert.Equal(NamespaceError.InvalidIdentifier, validator.Validate("Company."));
            Assert.Equal(NamespaceError.InvalidIdentifier, validator.Validate("Company.2Entities"));
            Assert.Equal(NamespaceError.InvalidIdentifier, validator.Validate("My Company"));
        }

        [Fact]
        public async Task Editing_asks_the_file_system_for_write_access_and_a_refusal_is_an_io_error()
        {
            var fileSystem = new AccessFileSystem { Granted = AccessMode.ReadWrite };
            var wrapper = new ExtendedFileSystemWrapper(null, fileSystem);

            await wrapper.BeginEditAsync("/project/entities.json");
            Assert.Equal(("entities.json", AccessMode.ReadWrite), (fileSystem.Asked.Path.Name, fileSystem.Asked.DesiredAccess));
            Assert.Same(fileSystem, wrapper.FileSystem);

            fileSystem.Granted = AccessMode.ReadOnly;
            var error = await Assert.ThrowsAsync<IOException>(() => wrapper.BeginEditAsync("/project/entities.json"));
            Assert.Equal("Access denied", error.Message);
            fileSystem.Granted = AccessMode.ReadWrite;
            fileSystem.Canceled = true;
            await Assert.ThrowsAsync<IOException>(() => wrapper.BeginEditAsync("/project/entities.json"));
        }

        [Fact]
        public void Missing_entity_name_lists_read_as_empty()
        {
            var config = new EntitiesInstallConfig().WithServiceDocument("doc").WithNewEntities(null).WithRemovedEntities(new[] { "Old" });

            Assert.Empty(config.NewEntitiesNames);
            Assert.Equal(new[] { "Old" }, config.RemovedEntitiesNames);
        }

        private sealed class AccessFileSystem : FileSystem, IExtendedFileSystem, IFileSystemOperations
        {
            public event System.EventHandler<UiPath.Studio.Contracts.Desktop.BeginAccessEventArgs> OnBeginAccess;
            public event System.EventHandler<System.IO.Abstractions.FileSystemInfoBase> OnEndAccess;
            private readonly UiPath.Studio.Contracts.FileSystem.ServiceRepository _services = new UiPath.Studio.Contracts.FileSystem.ServiceRepository();
            public System.Collections.Generic.IEnumerable<T> EnumerateRegisteredServices<T>() where T : class => _services.EnumerateRegisteredServices<T>();
            public void RegisterService<T>(T service, UiPath.Studio.Contracts.ServicePriority priority = UiPath.Studio.Contracts.ServicePriority.Default) where T : class => _services.RegisterService(service, priority);
            public void UnregisterService<T>(T service) where T : class => _services.UnregisterService(service);
            public AccessMode Granted { get; set; }
            public bool Canceled { get; set; }
            public IBeginAccessArgs Asked { get; private set; }

            public Task<IBeginAccessResult> BeginAccessAsync(IBeginAccessArgs args)
            {
                Asked = args;
                return Task.FromResult<IBeginAccessResult>(new BeginAccessResult { AccessMode = Granted, IsCanceled = Canceled });
            }

            public bool CanHandle(FileSystemInfoBase path) => true;
            public Task<bool> CanHandleAsync(FileSystemInfoBase path) => Task.FromResult(true);
            public void Delete(FileSystemInfoBase item) => throw new NotSupportedException();
            public Task DeleteAsync(FileSystemInfoBase item) => throw new NotSupportedException();
            public Task EndAccessAsync(IEndAccessArgs args) => Task.CompletedTask;
            public IEnumerable<IIsEditingAllowedResult> IsEditingAllowed(FileSystemInfoBase path) => new IIsEditingAllowedResult[0];
            public void Move(FileSystemInfoBase from, FileSystemInfoBase to) => throw new NotSupportedException();
            public Task MoveAsync(FileSystemInfoBase from, FileSystemInfoBase to) => throw new NotSupportedException();
            public void SendToTrash(FileSystemInfoBase fileInfo) => throw new NotSupportedException();
        }
    }
}
