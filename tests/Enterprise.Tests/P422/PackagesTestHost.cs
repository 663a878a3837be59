using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Abp;
using Abp.Authorization.Users;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Modules;
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P007;
using Enterprise.Tests.P358;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.Audit.Configuration;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Authorization.Folders;
using UiPath.Orchestrator.Core.Model.Folders;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.EntryPoints;
using UiPath.Orchestrator.Packages.Feeds;
using UiPath.Orchestrator.Packages.Metadata;
using UiPath.Orchestrator.Packages.Storage;

namespace Enterprise.Tests.P422;

[DependsOn(typeof(OrchestratorPackagesModule), typeof(CoreTestModule))]
public class PackagesTestModule : AbpModule
{
}

/// <summary>
/// The packages module started as the host starts it, over the core, with the data layer's
/// repositories and the caches in memory, feeds whose packages are kept in memory, and a session
/// the test sets.
/// </summary>
internal sealed class PackagesTestHost : IDisposable
{
    private readonly AbpBootstrapper _bootstrapper;

    public PackagesTestHost(Type startupModule = null)
    {
        _bootstrapper = AbpBootstrapper.Create(startupModule ?? typeof(PackagesTestModule), options => options.IocManager = new IocManager());
        _bootstrapper.IocManager.IocContainer.Register(
            Component.For<IAbpSession>().Instance(Session).IsDefault(),
            Component.For<IUiSettingRepository, IRepository<Setting, long>>().Instance(Settings),
            Component.For<ITenantManager>().Instance(Proxy.Of<ITenantManager>(_ => Task.FromResult(true))),
            Component.For<ITenantStore>().Instance(Proxy.Of<ITenantStore>(_ => null)),
            Component.For<Castle.Core.Logging.ILogger>().Instance(Castle.Core.Logging.NullLogger.Instance),
            Component.For<IUiPathRepository<UiPackageFeed, Guid>, IRepository<UiPackageFeed, Guid>>().Instance(Feeds),
            Component.For<IUiPathRepository<UiOrganizationUnitPackageFeed, long>, IRepository<UiOrganizationUnitPackageFeed, long>>().Instance(FolderFeeds),
            Component.For<IRepository<UiOrganizationUnit, long>>().Instance(Folders),
            Component.For<IRepository<UiUserOrganizationUnitRole, long>>().Instance(FolderRoles),
            Component.For<IRepository<UserRole, long>>().Instance(UserRoles),
            Component.For<IPackageDefinitionRepository>().Instance(Proxy.Of<IPackageDefinitionRepository>(call => { Calls.Add(call.Method.Name + ":" + call.Arguments.FirstOrDefault()); return Task.CompletedTask; })),
            Component.For<IPackageMetadataRepository>().Instance(Metadata),
            Component.For<IUiPathRepository<UiPackageEntryPoint>>().Instance(EntryPoints),
            Component.For<IUiPathRepository<UiPackageEntryPointDataVariation>>().Instance(new MemoryRepository<UiPackageEntryPointDataVariation>()),
            Component.For<ISettingsProvider>().Instance(new P126.SettingsProvider { AppSettings = { ["EncryptionKey"] = Convert.ToBase64String(new byte[32]) } }),
            Component.For<ITenantCache>().Instance(Proxy.Of<ITenantCache>(call => call.Arguments[0] switch
            {
                int id => Tenants.FirstOrDefault(t => t.Id == id),
                string name => Tenants.FirstOrDefault(t => t.TenancyName == name),
                _ => null,
            })),
            Component.For<IFeedFactory>().Instance(Proxy.Of<IFeedFactory>(call => new MemoryFeed((FeedInfo)call.Arguments[0], PackagesOf(((FeedInfo)call.Arguments[0]).Id)))),
            Component.For<IRolePermissionsCache>().Instance(Proxy.Of<IRolePermissionsCache>(call => Task.FromResult(new RolePermissionsCacheItem
            {
                RoleId = (int)call.Arguments[0],
                GrantedPermissions = RolePermissions.TryGetValue((int)call.Arguments[0], out var granted) ? granted : new HashSet<string>(),
            }))),
            Component.For<IAuditorProvider>().Instance(new AuditorProvider { Current = Auditor }),
            Component.For<IUiFeatureChecker>().Instance(Proxy.Of<IUiFeatureChecker>(call => call.Method.Name.EndsWith("Async") ? Task.FromResult(true) : true)));
        _bootstrapper.Initialize();
        Feeds.UnitOfWorkManager = Resolve<IUnitOfWorkManager>();
    }

    public TestSession Session { get; } = new TestSession { TenantId = 1, UserId = 7 };

    public MemorySettingRepository Settings { get; } = new MemorySettingRepository();

    public TenantFilteredFeeds Feeds { get; } = new TenantFilteredFeeds();

    public MemoryRepository<UiOrganizationUnitPackageFeed, long> FolderFeeds { get; } = new MemoryRepository<UiOrganizationUnitPackageFeed, long>();

    public MemoryRepository<UiOrganizationUnit, long> Folders { get; } = new MemoryRepository<UiOrganizationUnit, long>();

    public MemoryRepository<UiUserOrganizationUnitRole, long> FolderRoles { get; } = new MemoryRepository<UiUserOrganizationUnitRole, long>();

    public MemoryRepository<UserRole, long> UserRoles { get; } = new MemoryRepository<UserRole, long>();

    public MemoryMetadata Metadata { get; } = new MemoryMetadata();

    public MemoryRepository<UiPackageEntryPoint> EntryPoints { get; } = new MemoryRepository<UiPackageEntryPoint>();

    public List<string> Calls { get; } = new List<string>();

    public List<UiTenantCacheItem> Tenants { get; } = new List<UiTenantCacheItem>
    {
        new UiTenantCacheItem { Id = 1, TenancyName = "acme", Key = "acme-key", IsActive = true },
        new UiTenantCacheItem { Id = 2, TenancyName = "gone", Key = "gone-key", IsActive = false },
    };

    public Dictionary<int, HashSet<string>> RolePermissions { get; } = new Dictionary<int, HashSet<string>>();

    public RecordingAuditor Auditor { get; } = new RecordingAuditor();

    public Dictionary<Guid, MemoryPackages> Packages { get; } = new Dictionary<Guid, MemoryPackages>();

    public MemoryPackages PackagesOf(Guid feedId) => Packages.TryGetValue(feedId, out var packages) ? packages : Packages[feedId] = new MemoryPackages();

    public T Resolve<T>() => _bootstrapper.IocManager.Resolve<T>();

    public UiPackageFeed AddFeed(string name, FeedType purpose, int? tenantId = 1, Action<UiPackageFeed> configure = null)
    {
        var feed = new UiPackageFeed { Id = Guid.NewGuid(), Name = name, NormalizedName = UiPackageFeed.NormalizeFeedName(name), Purpose = purpose, TenantId = tenantId, IsPublic = true };
        configure?.Invoke(feed);
        Feeds.Rows.Add(feed);
        return feed;
    }

    /// <summary>
    /// Runs a call in a unit of work of the session's tenant, as the host does for each request.
    /// </summary>
    public async Task<T> Request<T>(Func<Task<T>> call)
    {
        var manager = Resolve<IUnitOfWorkManager>();
        using var uow = manager.Begin();
        using (manager.Current.SetTenantId(Session.TenantId))
        {
            var result = await call();
            await uow.CompleteAsync();
            return result;
        }
    }

    public Task Request(Func<Task> call) => Request(async () => { await call(); return 0; });

    public void Dispose() => _bootstrapper.Dispose();
}

/// <summary>
/// Feeds in memory, seen through the unit of work's tenant filter as the data layer sees them.
/// </summary>
internal sealed class TenantFilteredFeeds : MemoryRepository<UiPackageFeed, Guid>
{
    public IUnitOfWorkManager UnitOfWorkManager { get; set; }

    public override IQueryable<UiPackageFeed> GetAll()
    {
        var uow = UnitOfWorkManager?.Current;
        return uow != null && uow.IsFilterEnabled(AbpDataFilters.MayHaveTenant)
            ? Rows.Where(x => x.TenantId == uow.GetTenantId()).AsQueryable()
            : Rows.AsQueryable();
    }
}

internal sealed class TestSession : IAbpSession
{
    public long? UserId { get; set; }

    public int? TenantId { get; set; }

    public MultiTenancySides MultiTenancySide => TenantId.HasValue ? MultiTenancySides.Tenant : MultiTenancySides.Host;

    public long? ImpersonatorUserId => null;

    public int? ImpersonatorTenantId => null;

    public IDisposable Use(int? tenantId, long? userId) => throw new NotSupportedException();
}

internal sealed class MemoryMetadata : MemoryRepository<UiPackageMetadata, long>, IPackageMetadataRepository
{
    public List<Guid> SoftDeletedFeeds { get; } = new List<Guid>();

    public Task<string> AnyPackageWithSameUniqueIdsAsync(Guid feedId, string packageIdentifier, IEnumerable<Guid> entryPointUniqueIds)
    {
        var ids = entryPointUniqueIds.ToHashSet();
        return Task.FromResult(Rows.FirstOrDefault(m => m.FeedId == feedId && m.Identifier != packageIdentifier && m.EntryPoints.Any(e => ids.Contains(e.UniqueId)))?.Identifier);
    }

    public Task SoftDeleteByFeedIdAsync(Guid feedId)
    {
        SoftDeletedFeeds.Add(feedId);
        return Task.CompletedTask;
    }

    public Task DeleteFromFoldersAsync(IUnitOfWorkManager unitOfWorkManager, IEnumerable<long> organizationUnitIds, int batchSize) => Task.CompletedTask;

    public Task SoftDeleteFromFoldersAsync(IUnitOfWorkManager unitOfWorkManager, IEnumerable<long> organizationUnitIds, IEnumerable<(Type type, string organizationUnitIdPath)> childEntities, int batchSize) => Task.CompletedTask;

    public Task<int> GetCountByFoldersAsync(IEnumerable<long> organizationUnitIds) => Task.FromResult(0);
}

internal sealed class AuditorProvider : IAuditorProvider
{
    public IAuditor Current { get; set; }
}

internal sealed class RecordingAuditor : IAuditor
{
    public List<AuditorEntry> Entries { get; } = new List<AuditorEntry>();

    public string Id => "test";

    public IAuditorConfiguration Configuration => null;

    public AuditorInfo Info { get; } = new AuditorInfo();

    public void Begin()
    {
    }

    public void InsertEntries(IEnumerable<AuditorEntry> entries) => Entries.AddRange(entries);

    public void InsertEntry(AuditorEntry entry) => Entries.Add(entry);

    public void InsertEntries<TEntity>(IEnumerable<TEntity> entities, UiPath.Orchestrator.DataContracts.AuditAction? action = null)
    {
    }

    public Task CommitAsync() => Task.CompletedTask;
}

internal sealed class MemoryFeed : IFeed
{
    public MemoryFeed(FeedInfo feedInfo, IPackageClient packages)
    {
        FeedInfo = feedInfo;
        Packages = packages;
    }

    public FeedInfo FeedInfo { get; }

    public IPackageClient Packages { get; }
}

/// <summary>
/// A feed's packages in memory; an uploaded file is the test's own package file.
/// </summary>
internal sealed class MemoryPackages : IPackageClient
{
    public List<Package> Items { get; } = new List<Package>();

    public Task<PackageCollection> GetAllAsync(PackageQueryFilter filter, CancellationToken cancellationToken = default)
        => Task.FromResult(new PackageCollection(filter?.ListExpression == null ? Items : filter.ListExpression.Compile()(Items.AsQueryable()).ToList(), Items.Count));

    public Task<PackageCollection> GetVersionsAsync(string packageId, int? top, int? skip, CancellationToken cancellationToken = default)
        => Task.FromResult(new PackageCollection(Items.Where(x => x.Id == packageId), Items.Count(x => x.Id == packageId)));

    public Task<IPackageFile> ExtractAsync(Stream stream, CancellationToken cancellationToken = default)
        => Task.FromResult<IPackageFile>(TestPackageFile.Read(stream));

    public Task<PackageKey> GetLatestAsync(string packageId, CancellationToken cancellationToken = default)
        => Task.FromResult(Items.Where(x => x.Id == packageId).OrderBy(x => new Version(x.Version)).LastOrDefault()?.PackageKey);

    public Task<IReadOnlyCollection<PackageKey>> GetUpdatesAsync(IEnumerable<PackageKey> packageKeys, CancellationToken cancellationToken = default)
        => Task.FromResult<IReadOnlyCollection<PackageKey>>(packageKeys.Select(k => k.Id).Distinct().Select(id => GetLatestAsync(id).Result).Where(x => x != null).ToList());

    public Task<Package> GetAsync(PackageKey key, CancellationToken cancellationToken = default) => Task.FromResult(Items.FirstOrDefault(x => x.PackageKey == key));

    public Task<bool> ExistsAsync(PackageKey key, CancellationToken cancellationToken = default) => Task.FromResult(Items.Any(x => x.PackageKey == key));

    public Task DeleteAsync(PackageKey key, CancellationToken cancellationToken = default)
    {
        Items.RemoveAll(x => x.PackageKey == key);
        return Task.CompletedTask;
    }

    public Task DownloadAsync(PackageKey key, Stream output, CancellationToken cancellationToken = default) => Task.CompletedTask;

    public Task<Package> UploadAsync(IPackageFile packageFile, CancellationToken cancellationToken = default)
    {
        var package = new Package { Id = packageFile.Key.Id, Version = packageFile.Key.Version };
        Items.Add(package);
        return Task.FromResult(package);
    }
}

/// <summary>
/// A package file written by the test as "id:version" on its first line and its project file after it.
/// </summary>
internal sealed class TestPackageFile : IPackageFile
{
    private readonly string _project;
    private readonly Dictionary<string, string> _files;

    private TestPackageFile(PackageKey key, string project, Dictionary<string, string> files)
    {
        Key = key;
        _project = project;
        _files = files;
    }

    public PackageKey Key { get; }

    public static MemoryStream Write(string key, string projectJson = null)
        => new MemoryStream(System.Text.Encoding.UTF8.GetBytes(key + "\n" + projectJson));

    public static TestPackageFile Read(Stream stream)
    {
        var text = new StreamReader(stream).ReadToEnd();
        var newLine = text.IndexOf('\n');
        var project = text.Substring(newLine + 1);
        return new TestPackageFile(PackageKey.Parse(text.Substring(0, newLine)), project.Length == 0 ? null : project, new Dictionary<string, string>());
    }

    public static TestPackageFile Of(string key, string projectJson, Dictionary<string, string> files = null)
        => new TestPackageFile(PackageKey.Parse(key), projectJson, files ?? new Dictionary<string, string>());

    public Stream GetProjectStream() => _project == null ? null : new MemoryStream(System.Text.Encoding.UTF8.GetBytes(_project));

    public Stream GetVariationStream(string path) => _files.TryGetValue(path, out var content) ? new MemoryStream(System.Text.Encoding.UTF8.GetBytes(content)) : null;
}
