using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Modules;
using Abp.MultiTenancy;
using Castle.Core.Logging;
using Castle.MicroKernel.Registration;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Versioning;
using UiPath.Orchestrator.Core.Database;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.NuGet3.Server;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Storage;
using UiPath.Storage.Client;
using UiPath.Storage.Client.Query;

namespace Enterprise.Tests.P218
{
    [DependsOn(typeof(NuGet3CoreModule))]
    public sealed class FeedServerTestModule : AbpModule
    {
    }

    /// <summary>
    /// The feed server as its host starts it: the module over the services the host hands in
    /// (package definitions in memory in place of the SQL Server repository, objects in memory
    /// in place of a storage provider, feeds, permissions, the lock command).
    /// </summary>
    internal sealed class FeedServerHost : IDisposable
    {
        private readonly AbpBootstrapper _bootstrapper;

        public readonly MemoryDefinitions Definitions = new MemoryDefinitions();
        public readonly MemoryObjects Objects = new MemoryObjects();
        public readonly Feeds Feeds = new Feeds();
        public readonly Permissions Permissions = new Permissions();
        public readonly List<string> Locks = new List<string>();

        public FeedServerHost()
        {
            var iocManager = new IocManager();
            iocManager.IocContainer.Register(
                Component.For<ILoggerFactory>().Instance(new NullLogFactory()),
                Component.For<ILogger>().Instance(NullLogger.Instance),
                Component.For<IPackageDefinitionRepository>().Instance(Definitions),
                Component.For<IStorageClient>().Instance(Objects),
                Component.For<IFeedsManager>().Instance(Feeds),
                Component.For<IFeedAuthorizationService>().Instance(Permissions),
                Component.For<IDatabaseCommands>().Instance(new LockRecorder(Locks)));
            _bootstrapper = AbpBootstrapper.Create<FeedServerTestModule>(o => o.IocManager = iocManager);
            _bootstrapper.Initialize();
            Feeds.Factory = iocManager.Resolve<IFeedFactory>();
        }

        public IIocManager Ioc => _bootstrapper.IocManager;

        public ServerFeedsService Service => Ioc.Resolve<ServerFeedsService>();

        public InternalFeedInfo AddFeed(string name, int? tenantId = 1, string tenantName = "acme", Action<InternalFeedInfo> configure = null)
        {
            var feed = new InternalFeedInfo
            {
                Id = Guid.NewGuid(),
                Name = name,
                Tenant = tenantId == null ? null : new TenantInfo(tenantId.Value, tenantName),
                StorageKey = tenantId == null ? null : tenantName + "-key",
            };
            configure?.Invoke(feed);
            Feeds.Add(feed);
            return feed;
        }

        public ServerJsonProtocol Protocol(InternalFeedInfo feed)
            => Service.CreateServerProtocol(feed, new FeedServiceIndex(new Uri("http://feeds.test/acme/main/registration"), new Uri("http://feeds.test/acme/main/flatcontainer")));

        /// <summary>
        /// Runs a call in a unit of work, as the host does for each request.
        /// </summary>
        public async Task<T> Request<T>(Func<Task<T>> call)
        {
            using (var uow = Ioc.Resolve<IUnitOfWorkManager>().Begin())
            {
                var result = await call();
                await uow.CompleteAsync();
                return result;
            }
        }

        public Task Request(Func<Task> call) => Request(async () => { await call(); return 0; });

        public void Dispose() => _bootstrapper.Dispose();

        public static MemoryStream Nupkg(string id, string version, bool withDependency = true)
        {
            var builder = new PackageBuilder
            {
                Id = id,
                Version = NuGetVersion.Parse(version),
                Description = "The " + id + " package",
                Title = id + " title",
                ProjectUrl = new Uri("https://example.com/" + id),
            };
            builder.Tags.Add("tools");
            builder.Tags.Add("feeds");
            builder.Authors.Add("Ann");
            builder.Authors.Add("Bob");
            builder.Files.Add(new PhysicalPackageFile(new MemoryStream(new byte[] { 1, 2, 3 })) { TargetPath = "lib/net8.0/readme.txt" });
            if (withDependency)
            {
                builder.DependencyGroups.Add(new PackageDependencyGroup(NuGetFramework.Parse("net8.0"),
                    new[] { new PackageDependency("Other.Lib", VersionRange.Parse("[2.0.0, )")) }));
            }

            var stream = new MemoryStream();
            builder.Save(stream);
            return new MemoryStream(stream.ToArray());
        }
    }

    internal sealed class LockRecorder : IDatabaseCommands
    {
        private readonly List<string> _locks;

        public LockRecorder(List<string> locks) => _locks = locks;

        public Task LockTransactionAsync(string lockName)
        {
            _locks.Add(lockName);
            return Task.CompletedTask;
        }
    }

    internal sealed class Feeds : IFeedsManager
    {
        private readonly List<FeedInfo> _feeds = new List<FeedInfo>();

        public IFeedFactory Factory { get; set; }

        public void Add(FeedInfo feed) => _feeds.Add(feed);

        private Task<IFeed> Find(Func<FeedInfo, bool> match)
        {
            var info = _feeds.FirstOrDefault(match);
            return Task.FromResult(info == null ? null : Factory.Create(info));
        }

        public Task<IFeed> GetFeedAsync(Guid feedId, CancellationToken token = default) => Find(x => x.Id == feedId);

        public Task<IFeed> FindFeedAsync(int? tenantId, string feedName, CancellationToken token = default)
            => Find(x => x.Tenant?.Id == tenantId && x.Name == feedName);

        public Task<IFeed> FindFeedAsync(string tenantName, string feedName, CancellationToken token = default)
            => Find(x => x.Tenant?.TenancyName == tenantName && x.Name == feedName);

        public Task<IFeed> GetDefaultProcessesFeedAsync() => Find(x => x.Name == UiPath.Orchestrator.Packages.Feeds.StandardFeeds.Processes);

        public Task<IFeed> GetDefaultLibrariesFeedAsync() => Find(x => x.Name == UiPath.Orchestrator.Packages.Feeds.StandardFeeds.Libraries);

        public Task<long?> GetFolderIdByFeedAsync(Guid feedId, long userId) => Task.FromResult<long?>(null);

        public Task<IReadOnlyCollection<UiPath.Orchestrator.Packages.Feeds.FeedAssociation>> GetAccessibleFeedsAsync(long userId, string rootUrl, Version clientVersion)
            => throw new NotSupportedException();
    }

    internal sealed class Permissions : IFeedAuthorizationService
    {
        public readonly HashSet<FeedPermission> Granted = new HashSet<FeedPermission>((FeedPermission[])Enum.GetValues(typeof(FeedPermission)));
        public readonly List<(FeedPermission, string)> Asked = new List<(FeedPermission, string)>();

        public Task<bool> IsAuthorizedAsync(InternalFeedInfo feed, FeedPermission permission, string packageId = null)
        {
            Asked.Add((permission, packageId));
            return Task.FromResult(Granted.Contains(permission));
        }
    }

    /// <summary>
    /// Package definitions in memory, with the SQL Server repository's rules: deleted rows are
    /// filtered out, a second undeleted row of one feed, id and version breaks the unique index,
    /// and the latest flags go to the highest listed version of each kind.
    /// </summary>
    internal sealed class MemoryDefinitions : AbpRepositoryBase<UiPackageDefinition, long>, IPackageDefinitionRepository
    {
        public readonly List<UiPackageDefinition> Rows = new List<UiPackageDefinition>();
        private long _nextId = 1;

        /// <summary>
        /// Makes inserts break the unique index, as a writer that got in first would.
        /// </summary>
        public bool InsertsConflict { get; set; }

        public override IQueryable<UiPackageDefinition> GetAll() => Rows.Where(x => !x.IsDeleted).ToList().AsQueryable();

        public override Task<IQueryable<UiPackageDefinition>> GetAllAsync() => Task.FromResult(GetAll());

        public override UiPackageDefinition Insert(UiPackageDefinition entity)
        {
            if (InsertsConflict || Rows.Any(x => !x.IsDeleted && x.FeedId == entity.FeedId && x.NormalizedId == entity.NormalizedId && x.NormalizedVersion == entity.NormalizedVersion))
                throw new UniquenessViolationException();
            entity.Id = _nextId++;
            Rows.Add(entity);
            return entity;
        }

        public override UiPackageDefinition Update(UiPackageDefinition entity) => entity;

        public override void Delete(UiPackageDefinition entity) => Rows.Remove(entity);

        public override void Delete(long id) => Rows.RemoveAll(x => x.Id == id);

        public Task<UiPackageDefinition> SoftDeleteAsync(Guid feedId, string identifier, string version, CancellationToken token = default)
        {
            var row = Rows.FirstOrDefault(x => !x.IsDeleted && x.FeedId == feedId && x.NormalizedId == identifier && x.NormalizedVersion == version);
            if (row != null)
            {
                row.IsDeleted = true;
                row.DeletionTime = DateTime.UtcNow;
            }

            return Task.FromResult(row);
        }

        public Task SoftDeleteByFeedIdAsync(Guid feedId)
        {
            Rows.Where(x => x.FeedId == feedId).ToList().ForEach(x => x.IsDeleted = true);
            return Task.CompletedTask;
        }

        public Task UpdateLatestAsync(UiPackageDefinition package, CancellationToken token = default)
        {
            var versions = Rows.Where(x => !x.IsDeleted && x.FeedId == package.FeedId && x.NormalizedId == package.Identifier.ToLowerInvariant()).ToList();
            foreach (var row in versions)
                row.SemVer1IsAbsoluteLatest = row.SemVer1IsLatest = row.SemVer2IsAbsoluteLatest = row.SemVer2IsLatest = false;

            UiPackageDefinition Top(Func<UiPackageDefinition, bool> kind)
                => versions.Where(x => x.Listed && kind(x)).OrderByDescending(x => x.ComparableVersion, StringComparer.Ordinal).FirstOrDefault();

            if (Top(x => true) is { } a) a.SemVer2IsAbsoluteLatest = true;
            if (Top(x => !x.IsPrerelease) is { } b) b.SemVer2IsLatest = true;
            if (Top(x => !x.IsSemVer2) is { } c) c.SemVer1IsAbsoluteLatest = true;
            if (Top(x => !x.IsPrerelease && !x.IsSemVer2) is { } d) d.SemVer1IsLatest = true;
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Objects in memory keyed by bucket and path; writing into a missing bucket fails as a
    /// storage provider does.
    /// </summary>
    internal sealed class MemoryObjects : IStorageClient
    {
        public readonly HashSet<string> Buckets = new HashSet<string>();
        public readonly Dictionary<string, byte[]> Items = new Dictionary<string, byte[]>();

        public static string Key(StorageLocation location) => location.Bucket.Name + ":" + location.ToPath();

        public Task<bool> ObjectExistsAsync(StorageLocation location, CancellationToken cancellationToken = default) => Task.FromResult(Items.ContainsKey(Key(location)));

        public Task<Stream> GetObjectStreamAsync(StorageLocation location, CancellationToken cancellationToken = default)
            => Task.FromResult<Stream>(new MemoryStream(Items[Key(location)]));

        public Task WriteObjectAsync(StorageLocation location, Stream stream, CancellationToken cancellationToken = default)
        {
            if (!Buckets.Contains(location.Bucket.Name))
                throw new StorageException("no bucket", StorageExceptionCode.BucketNotFound, null);
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            Items[Key(location)] = buffer.ToArray();
            return Task.CompletedTask;
        }

        public Task CreateBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default)
        {
            Buckets.Add(bucket.Name);
            return Task.CompletedTask;
        }

        public Task DeleteObjectAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            Items.Remove(Key(location));
            return Task.CompletedTask;
        }

        public Task TestAsync(CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<IEnumerable<StorageBucket>> ListBucketsAsync(CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<bool> BucketExistsAsync(StorageBucket bucket, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task DeleteBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task ReadObjectAsync(StorageLocation location, Stream stream, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task WriteObjectAsync(StorageLocation location, Stream stream, string contentType, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task CopyObjectAsync(StorageLocation oldLocation, StorageLocation newLocation, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<StorageBlobProperties> GetObjectPropertiesAsync(StorageLocation location, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<GetItemsResponse> GetItemsAsync(GetItemsRequest request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task CleanupLocationAsync(CleanupFilesRequest request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    }
}
