using System;
using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P091;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Orchestrator;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Persistence;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.Orchestrator.Services.Impl;
using UiPath.TestManagementHub.WebApiCommon;
using Xunit;

namespace Enterprise.Tests.P302;

/// <summary>
/// The program's own context on SQLite in memory; the server-side id default of SQL Server is
/// swapped for a SQLite expression that makes a GUID. The host's unit of work opens SQL Server
/// connections, so each unit of work here saves the request's one context.
/// </summary>
public sealed class LinkedTestSetServiceTests : IDisposable
{
    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    private readonly ServiceProvider _root;
    private readonly IServiceProvider _provider;
    private readonly Guid _tenantId = Guid.NewGuid();

    public LinkedTestSetServiceTests()
    {
        _connection.Open();
        var services = TmhTestServices.Create(OrchestratorServiceProviderSetup.AddMappingProfiles);
        services.AddScoped(s => new OrchestratorDbContext(s.GetRequiredService<IContextPropertiesProvider>(), new DbContextOptionsBuilder().UseSqlite(_connection).Options));
        services.AddScoped<IUnitOfWorkProvider>(s => new ContextUnitOfWorkProvider(s.GetRequiredService<OrchestratorDbContext>()));
        services.AddTransient<ILinkedTestSetService, LinkedTestSetService>().AddTransient<IFolderService, FolderService>();
        _root = services.BuildServiceProvider();
        _provider = _root.CreateScope().ServiceProvider;
        _provider.GetRequiredService<IOperationContextAccessor>().OperationContext.WithTenant(_tenantId, "tenant");

        var script = _provider.GetRequiredService<OrchestratorDbContext>().Database.GenerateCreateScript()
            .Replace("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))",
                "upper(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))");
        using var command = _connection.CreateCommand();
        command.CommandText = script;
        command.ExecuteNonQuery();
    }

    private sealed class ContextUnitOfWorkProvider(OrchestratorDbContext context) : IUnitOfWorkProvider
    {
        public IUnitOfWork Current => null;
        public IUnitOfWork Create(IUnitOfWorkOptions options = default) => new NoOpUnitOfWork(context);
        public IUnitOfWork Create(TransactionOption transactionOption) => new NoOpUnitOfWork(context);
    }

    public void Dispose()
    {
        _root.Dispose();
        _connection.Dispose();
    }

    [Fact]
    public async Task Links_are_found_per_project_by_test_set_keys_and_leave_lookups_once_marked_deleted()
    {
        var folder = await _provider.GetRequiredService<IFolderService>().CreateAsync(new CreateFolder { FolderId = 5 });
        var service = _provider.GetRequiredService<ILinkedTestSetService>();
        var projectA = Guid.NewGuid();
        var projectB = Guid.NewGuid();
        var linkA = await service.CreateAsync(new CreateLinkedTestSet { TestSetId = 30, FolderId = folder.Id, TmProjectId = projectA, Name = "smoke" });
        var linkB = await service.CreateAsync(new CreateLinkedTestSet { TestSetId = 30, FolderId = folder.Id, TmProjectId = projectB, Name = "smoke" });
        await service.CreateAsync(new CreateLinkedTestSet { TestSetId = 31, FolderId = folder.Id, TmProjectId = projectA, Name = "other" });

        Assert.Equal(linkB.Id, (await service.GetByProjectAndOrchestratorTestSetKeysAsync(projectB, new TestSetKeysDto(30))).Id);
        Assert.Equal(2, (await service.GetByOrchestratorTestSetKeysAsync(new TestSetKeysDto(30))).Count());
        Assert.Equal(5, (await service.GetByIdAsync(linkA.Id)).Folder.FolderId);

        await service.UpdateAsDeletedAsync(new UpdateAsDeletedLinkedTestSet { Id = linkA.Id, IsDeleted = true, DeletionTime = DateTime.UtcNow });

        Assert.Null(await service.GetByProjectAndOrchestratorTestSetKeysAsync(projectA, new TestSetKeysDto(30)));
        Assert.Equal(2, (await service.GetAllAsync()).Count);
    }

    [Fact]
    public async Task Invalidated_links_have_their_assignments_fetched_again_on_the_next_poll()
    {
        var folder = await _provider.GetRequiredService<IFolderService>().CreateAsync(new CreateFolder { FolderId = 6 });
        var service = _provider.GetRequiredService<ILinkedTestSetService>();
        var changed = new DateTime(2024, 3, 1, 0, 0, 0, DateTimeKind.Utc);
        var link = await service.CreateAsync(new CreateLinkedTestSet { TestSetId = 40, FolderId = folder.Id, TmProjectId = Guid.NewGuid(), CreationTime = changed, LastModificationTime = changed });
        var untouched = await service.CreateAsync(new CreateLinkedTestSet { TestSetId = 41, FolderId = folder.Id, TmProjectId = Guid.NewGuid(), CreationTime = changed, LastModificationTime = changed });

        await service.InvalidateLinkedTestSetsAsync(link.Id);

        Assert.Equal(DateTime.MinValue, (await service.GetByIdAsync(link.Id)).LastModificationTime);
        Assert.Equal(changed, (await service.GetByIdAsync(untouched.Id)).LastModificationTime);
    }
}
