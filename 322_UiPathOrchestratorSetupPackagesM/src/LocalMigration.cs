using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator.Setup.PackagesMigration
{
    /// <summary>
    /// Reads legacy packages from local folders: processes under a folder per tenant name, libraries from one folder.
    /// </summary>
    public sealed class LocalFetcher : IMigrationFetcher
    {
        private readonly string _processesPath, _librariesPath, _tempPath;

        public LocalFetcher(string processesPath, string librariesPath, string tempPath)
        {
            _processesPath = processesPath;
            _librariesPath = librariesPath;
            _tempPath      = tempPath;
        }

        private sealed class Item : MigrationItem
        {
            private readonly FileInfo _file;
            private readonly string _tempPath;

            public Item(Tenant tenant, string feedName, FileInfo file, string tempPath) : base(tenant, feedName)
            {
                _file     = file;
                _tempPath = tempPath;
            }

            public override string   Name    => _file.Name;
            public override string   Path    => _file.FullName;
            public override DateTime Created => _file.CreationTimeUtc;
            public override long     Size    => _file.Length;

            /// <summary>
            /// Copies the package to a temporary file that is deleted when the stream is closed.
            /// </summary>
            public override async Task<Stream> GetStreamAsync(CancellationToken token)
            {
                var stream = new FileStream(System.IO.Path.Combine(_tempPath, Guid.NewGuid().ToString("N") + ".nupkg"), FileMode.CreateNew,
                                            FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                using (var source = _file.OpenRead())
                    await source.CopyToAsync(stream, token);
                return stream;
            }
        }

        public Task<IReadOnlyCollection<MigrationItem>> FetchAsync(Tenant tenant, string feedName, DateTimeOffset timestamp, CancellationToken token)
        {
            string folder;
            switch (feedName)
            {
                case "Processes":
                    folder = tenant.Id == 0 ? _processesPath : Path.Combine(_processesPath, tenant.Name);
                    break;
                case "Libraries":
                    folder = _librariesPath;
                    break;
                default:
                    throw new NotSupportedException($"Feed with name {feedName} is not supported.");
            }

            IReadOnlyCollection<MigrationItem> items = string.IsNullOrEmpty(folder) || !Directory.Exists(folder)
                ? Array.Empty<MigrationItem>()
                : new DirectoryInfo(folder).GetFiles("*.nupkg", SearchOption.AllDirectories)
                                           .Where(x => x.CreationTimeUtc >= timestamp.UtcDateTime)
                                           .Select(x => (MigrationItem)new Item(tenant, feedName, x, _tempPath)).ToList();
            return Task.FromResult(items);
        }
    }

    /// <summary>
    /// Stores each package in the file-system storage: "Orchestrator-{tenant key}/{feed}/{id}/{id}.{version}.nupkg" under the root.
    /// When retrying, packages already stored are left as they are.
    /// </summary>
    public sealed class FileSystemUploader : IMigrationUploader
    {
        private readonly string _rootPath;
        private readonly bool _retrying;

        public FileSystemUploader(string rootPath, bool retrying)
        {
            _rootPath = rootPath;
            _retrying = retrying;
        }

        public async Task UploadAsync(MigrationItem item, LegacyPackage package, Stream source, CancellationToken token)
        {
            var location = new StorageLocation
            {
                Bucket        = new StorageBucket        { Name = $"Orchestrator-{package.TenantKey}" },
                ContentPrefix = new StorageContentPrefix { Levels = { package.FeedName, package.Identifier } },
                Key           = $"{package.Identifier}.{package.NormalizedVersion}.nupkg"
            };
            var target = Path.Combine(Path.GetFullPath(_rootPath), location.Bucket.Name, location.ToPath(Path.DirectorySeparatorChar));

            if (_retrying && File.Exists(target))
                return;

            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (var destination = new FileStream(target, FileMode.Create, FileAccess.Write))
                await source.CopyToAsync(destination, token);
        }
    }
}
