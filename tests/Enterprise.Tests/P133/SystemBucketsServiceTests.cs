using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P007;
using Enterprise.Tests.P358;
using Enterprise.Tests.P422;
using UiPath.Orchestrator.Application.Buckets;
using UiPath.Orchestrator.Application.Interfaces.Buckets;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Enums;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.BackgroundTasks;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Core.Model.Folders;
using UiPath.Orchestrator.Core.Services.Blobs;
using UiPath.Orchestrator.Storage;
using UiPath.Scheduler.Core;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Storage.Client;
using UiPath.Storage.FileSystem;
using Xunit;

namespace Enterprise.Tests.P133;

public class SystemBucketsServiceTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("p133-buckets-").FullName;
    private readonly PackagesTestHost _host = new(typeof(ApplicationPackagesTestModule));
    private readonly FolderRows _folders = new();
    private readonly List<(Type Handler, object Arguments, BackgroundTaskOptions Options)> _enqueued = new();
    private readonly FileSystemStorageClient _storage;

    public SystemBucketsServiceTests()
    {
        _storage = new FileSystemStorageClient(_root);
        _host.Resolve<IIocManager>().IocContainer.Register(
            Component.For<IStorageManager>().Instance(new StorageManager(_storage)).IsDefault(),
            Component.For<IOrganizationUnitsRepository>().Instance(_folders).IsDefault(),
            Component.For<IUiBackgroundTaskService<UiBackgroundTask>>().Instance(Proxy.Of<IUiBackgroundTaskService<UiBackgroundTask>>(call =>
            {
                if (call.Method.Name == nameof(IUiBackgroundTaskService<UiBackgroundTask>.BulkEnqueueAsync))
                {
                    call.Proceed();
                    return call.ReturnValue;
                }

                _enqueued.Add((call.GenericArguments[0], call.Arguments[0], (BackgroundTaskOptions)call.Arguments[1]));
                return Task.FromResult<IBackgroundTaskInfo>(null);
            })));
        _folders.UnitOfWorkManager = _host.Resolve<IUnitOfWorkManager>();
    }

    public void Dispose()
    {
        _host.Dispose();
        Directory.Delete(_root, true);
    }

    private static BucketDescriptor FolderBucket(Guid folderKey, params string[] path)
        => new() { SystemBucket = new SystemBucket { FolderKey = folderKey, TenantId = 1, PathSegments = path } };

    private async Task Write(BucketDescriptor bucket, string path)
    {
        await _storage.CreateBucketAsync(new StorageBucket(bucket.SystemBucket.FolderKey.ToString("N")));
        await _host.Resolve<BucketsManager>().UploadBlobFileAsync(bucket, BlobFilePath.Parse(path), new MemoryStream(Encoding.UTF8.GetBytes(path)));
    }

    private ISystemBucketsService Service => _host.Resolve<ISystemBucketsService>();

    [Fact]
    public async Task A_folder_bucket_lists_its_collections_and_files_below_its_own_root_links_them_and_deletes_them()
    {
        var folderKey = Guid.NewGuid();
        var bucket = FolderBucket(folderKey, "customcollection");
        foreach (var path in new[] { "reports/a.txt", "reports/2026/b.csv", "logs/c.txt" })
        {
            await Write(bucket, path);
        }

        await Write(FolderBucket(folderKey, "jobs", "job-1"), "d.txt");

        Assert.Equal(new[] { "logs", "reports" }, await Service.GetCollections(null, null, null, bucket));
        Assert.Equal(new[] { "reports/2026/b.csv", "reports/a.txt" }, (await Service.GetFilesInCollection("reports", true, null, null, null, bucket)).Select(f => f.FullPath));
        Assert.Equal(new[] { "reports/a.txt" }, (await Service.GetFilesInCollection("/reports/", false, null, null, null, bucket)).Select(f => f.FullPath));
        Assert.Equal(new[] { "reports/a.txt" }, (await Service.GetFilesInCollection("reports", true, 1, 1, null, bucket)).Select(f => f.FullPath));
        var csv = Assert.Single(await Service.GetFilesInCollection(null, true, null, null, "**/*.csv", bucket));
        Assert.Equal(("reports/2026/b.csv", 18L, false), (csv.FullPath, csv.Size, csv.IsDirectory));

        await Service.DeleteBlobFileAsync(bucket, BlobFilePath.Parse("reports/a.txt"));
        Assert.Equal(new[] { "reports/2026/b.csv" }, (await Service.GetFilesInCollection("reports", true, null, null, null, bucket)).Select(f => f.FullPath));

        await Service.CleanupBlobFilesAsync(bucket);
        Assert.Empty(await Service.GetFilesInCollection(null, true, null, null, null, bucket));
        Assert.Single(await Service.GetFilesInCollection(null, true, null, null, null, FolderBucket(folderKey, "jobs")));
    }

    [Fact]
    public async Task A_file_link_names_the_file_under_the_base_address_with_its_mode_and_expiry_and_a_write_sends_the_content_type()
    {
        var bucket = FolderBucket(Guid.NewGuid(), "customcollection");
        var before = DateTimeOffset.UtcNow;

        var write = await Service.GetFileUri("in box/a.txt", BlobAccessMode.Write, 10, "text/plain", bucket, new Uri("https://orchestrator.test/files/"));
        var read = await Service.GetFileUri("a.txt", BlobAccessMode.Download, 10, "text/plain", bucket, new Uri("https://orchestrator.test/files"));

        var link = new Uri(write.Uri);
        Assert.Equal("https://orchestrator.test/files/in%20box/a.txt", link.GetLeftPart(UriPartial.Path));
        var query = link.Query.TrimStart('?').Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
        Assert.Equal("Write", query["am"]);
        Assert.InRange(DateTimeOffset.Parse(query["ex"]), before.AddMinutes(10), DateTimeOffset.UtcNow.AddMinutes(10));
        Assert.Equal(("PUT", "text/plain"), (write.Verb, write.Headers["Content-Type"]));
        Assert.Equal(("GET", 0), (read.Verb, read.Headers.Count));
        Assert.StartsWith("https://orchestrator.test/files/a.txt?am=Download&", read.Uri);
    }

    [Fact]
    public async Task Removed_folders_get_one_lowest_priority_cleanup_task_each_that_removes_the_folder_s_whole_bucket()
    {
        var removed = new UiOrganizationUnit { Key = Guid.NewGuid(), IsDeleted = true };
        var kept = new UiOrganizationUnit { Key = Guid.NewGuid() };
        _folders.Insert(removed);
        _folders.Insert(kept);
        await Write(FolderBucket(removed.Key, "customcollection"), "reports/a.txt");
        await Write(FolderBucket(removed.Key, "jobs", "job-1"), "b.txt");
        await Write(FolderBucket(kept.Key, "customcollection"), "c.txt");

        await _host.Request(() => Service.CleanupSystemBucketsFromFolderAsync(new[] { removed.Id, 99 }));

        var task = Assert.Single(_enqueued);
        Assert.Equal((typeof(SystemBucketFolderCleanupTaskHandler), (object)removed.Key), (task.Handler, task.Arguments));
        Assert.Equal((BackgroundTaskPriority.LowestPriority, new KeyValue(1)), (task.Options.Priority, task.Options.TenantId));

        var handler = _host.Resolve<SystemBucketFolderCleanupTaskHandler>();
        var result = await handler.ExecuteAsync((Guid)task.Arguments, Proxy.Of<IUiBackgroundTaskRuntimeInfo>(call => (int?)1));

        Assert.Equal(BackgroundTaskResult.Ok, result);
        Assert.False(await _storage.BucketExistsAsync(new StorageBucket(removed.Key.ToString("N"))));
        Assert.Single(await Service.GetFilesInCollection(null, true, null, null, null, FolderBucket(kept.Key, "customcollection")));
    }

    /// <summary>
    /// Folders seen through the unit of work's soft delete filter, answering the data library's
    /// asynchronous reads as its queries do.
    /// </summary>
    private sealed class FolderRows : MemoryRepository<UiOrganizationUnit, long>, IOrganizationUnitsRepository
    {
        public IUnitOfWorkManager UnitOfWorkManager { get; set; }

        public override IQueryable<UiOrganizationUnit> GetAll()
        {
            var uow = UnitOfWorkManager?.Current;
            var rows = uow != null && uow.IsFilterEnabled(Abp.Domain.Uow.AbpDataFilters.SoftDelete) ? Rows.Where(r => !r.IsDeleted) : Rows;
            return new AsyncRows<UiOrganizationUnit>(rows.AsQueryable());
        }
    }
}
