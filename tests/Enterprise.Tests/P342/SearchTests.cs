using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P091;
using Enterprise.Tests.P339;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Operations.Persistence;
using UiPath.TestManagementHub.Search;
using UiPath.TestManagementHub.Search.Abstractions.DTOs;
using UiPath.TestManagementHub.Search.Controllers;
using UiPath.TestManagementHub.Search.Persistence;
using UiPath.TestManagementHub.Search.Services;
using UiPath.TestManagementHub.Search.Services.Impl;
using UiPath.TestManagementHub.Search.Validators;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using Xunit;

namespace Enterprise.Tests.P342;

/// <summary>
/// The search as the web program registers it for the Lucene provider (AddSearchConfig, AddSearch,
/// AddMappingProfiles, AddDbContext), its handler subscribed to the bus, on an index folder of the
/// test and in-memory SQLite databases. The index writer is one per process, so every test of the
/// index is in this class and works in projects of its own.
/// </summary>
public sealed class SearchHost : IDisposable
{
    private static readonly string IndexPath = Path.Combine(Path.GetTempPath(), "P342-index-" + Guid.NewGuid().ToString("N"));
    private readonly SqliteConnection _connection = new("DataSource=:memory:");

    public SearchHost(Action<IServiceCollection> configure = null, string provider = "Lucene")
    {
        _connection.Open();
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Search:SearchProvider"] = provider,
            ["LuceneNet:IndexPath"] = IndexPath,
        }).Build();

        var services = TmhTestServices.Create(SearchServiceProviderSetup.AddMappingProfiles);
        services.AddSearchConfig(configuration);
        services.AddSearch(configuration);
        var options = new DbContextOptionsBuilder().UseSqlite(_connection).Options;
        SearchServiceProviderSetup.AddDbContext(services, options);
        services.AddTransient(s => new OperationsDbContext(s.GetRequiredService<IContextPropertiesProvider>(), options));
        services.AddSingleton(Options.Create(new StorageConfiguration()));
        configure?.Invoke(services);
        Services = services.BuildServiceProvider();

        // The rebuild record's id comes from a SQL Server sequence function; here SQLite makes it.
        using (var command = _connection.CreateCommand())
        {
            command.CommandText = "CREATE TABLE SearchIndex (Id TEXT PRIMARY KEY DEFAULT (hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6))), StartedAt TEXT NOT NULL, FinishedAt TEXT, DoneBy TEXT NOT NULL, CorrelationId TEXT NOT NULL, Strategy INTEGER NOT NULL, TenantId TEXT NOT NULL)";
            command.ExecuteNonQuery();
        }

        Services.GetRequiredService<OperationsDbContext>().GetService<IRelationalDatabaseCreator>().CreateTables();
        foreach (var subscriber in Services.GetServices<ISubscriberRegistrar>())
        {
            subscriber.StartSubscribing();
        }
    }

    public ServiceProvider Services { get; }

    public Task Publish<T>(T message) where T : IEvent => Services.GetRequiredService<ISimpleServiceBus>().Publish(message);

    public async Task<List<SearchResultDto>> Search(Guid projectId, string token)
    {
        var controller = new UiPath.TestManagementHub.Search.Controllers.V1.ProjectSearchController(Services.GetRequiredService<ISearchServiceRead>(), NullLogger<UiPath.TestManagementHub.Search.Controllers.V1.ProjectSearchController>.Instance);
        var result = await controller.SearchComplete(projectId, new SearchRequest { SearchToken = token });
        return ((IEnumerable<SearchResultDto>)((OkObjectResult)result.Result).Value).ToList();
    }

    public void Dispose()
    {
        Services.Dispose();
        _connection.Dispose();
    }
}

public class SearchTests
{
    private static readonly Guid Tenant = Guid.NewGuid();

    /// <summary>
    /// Created test cases, requirements and test sets are found by the start of their name or key,
    /// in any case and with spaces, only in their own project.
    /// </summary>
    [Fact]
    public async Task Created_items_are_found_by_name_or_key_within_their_project()
    {
        using var host = new SearchHost();
        var project = Guid.NewGuid();
        var testCase = new TestCaseCreated { Id = Guid.NewGuid(), ProjectId = project, Name = "Log in form", ObjKey = "ABC-1" };
        await host.Publish(testCase);
        await host.Publish(new RequirementCreated { Id = Guid.NewGuid(), ProjectId = project, Name = "Login rules", ObjKey = "ABC-2" });
        await host.Publish(new TestSetCreated { Id = Guid.NewGuid(), ProjectId = project, Name = "Nightly", ObjKey = "ABC-3" });
        await host.Publish(new TestCaseCreated { Id = Guid.NewGuid(), ProjectId = Guid.NewGuid(), Name = "Log in elsewhere", ObjKey = "XYZ-1" });

        var found = Assert.Single(await host.Search(project, "LOG IN"));
        Assert.Equal((testCase.Id, "Log in form", "ABC-1", ObjectType.TestCase, project), (found.Id, found.Name, found.ObjKey, found.ObjType, found.ProjectId));
        Assert.Equal(new[] { ObjectType.TestCase, ObjectType.Requirement }.OrderBy(t => t), (await host.Search(project, "log")).Select(r => r.ObjType).OrderBy(t => t));
        Assert.Equal(ObjectType.TestSet, Assert.Single(await host.Search(project, "abc-3")).ObjType);
    }

    /// <summary>
    /// An update renames the item and keeps its label and project; a label is found once added and
    /// no longer once removed; a deleted item is no longer found.
    /// </summary>
    [Fact]
    public async Task Updates_labels_and_deletes_change_what_is_found()
    {
        using var host = new SearchHost();
        var project = Guid.NewGuid();
        var id = Guid.NewGuid();
        await host.Publish(new TestCaseCreated { Id = id, ProjectId = project, Name = "Checkout", ObjKey = "SHP-1" });
        await host.Publish(new ObjectLabelCreated { ObjectId = id, ObjectType = ObjectType.TestCase, Label = "smoke" });
        await host.Publish(new TestCaseUpdated { Id = id, Name = "Payment", ObjKey = "SHP-1" });

        Assert.Empty(await host.Search(project, "checkout"));
        Assert.Equal(id, Assert.Single(await host.Search(project, "payment")).Id);
        Assert.Equal(id, Assert.Single(await host.Search(project, "smoke")).Id);

        await host.Publish(new ObjectLabelDeleted { ObjectId = id, Label = "smoke" });
        Assert.Empty(await host.Search(project, "smoke"));
        Assert.Single(await host.Search(project, "payment"));

        await host.Publish(new TestCaseDeleted { Id = id });
        Assert.Empty(await host.Search(project, "payment"));
    }

    /// <summary>
    /// Each update looks the item up in the index and then replaces it; once replaced, the old
    /// version's files are removed from the index folder.
    /// </summary>
    [Fact]
    public async Task Repeated_updates_leave_no_files_of_replaced_versions()
    {
        using var host = new SearchHost();
        var id = Guid.NewGuid();
        var folder = host.Services.GetRequiredService<IOptions<LuceneNetConfiguration>>().Value.IndexPath;
        await host.Publish(new TestCaseCreated { Id = id, ProjectId = Guid.NewGuid(), Name = "Version 0", ObjKey = "UPD-1" });
        await host.Publish(new TestCaseUpdated { Id = id, Name = "Version 1", ObjKey = "UPD-1" });
        var before = Directory.GetFiles(folder).Length;

        for (var i = 2; i < 22; i++)
            await host.Publish(new TestCaseUpdated { Id = id, Name = "Version " + i, ObjKey = "UPD-1" });

        Assert.InRange(Directory.GetFiles(folder).Length, 0, before + 10);
    }

    /// <summary>
    /// The rebuild started from the search endpoint drops the index and fills it again from the
    /// test cases, requirements and test sets with their labels, and is then reported as the last
    /// rebuild of the tenant.
    /// </summary>
    [Fact]
    public async Task Rebuild_refills_the_index_from_the_tables()
    {
        var project = Guid.NewGuid();
        var testCase = new TestCaseDto { Id = Guid.NewGuid(), ProjectId = project, Name = "Refund", ObjKey = "PAY-1" };
        var requirement = new RequirementDto { Id = Guid.NewGuid(), ProjectId = project, Name = "Refunds policy", ObjKey = "PAY-2" };
        using var host = new SearchHost(services =>
        {
            services.AddSingleton(Stub<ITestCaseService>.Of((m, a) => m.Name == "GetAllAsync" ? Task.FromResult<IEnumerable<TestCaseDto>>([testCase]) : throw new NotSupportedException(m.Name)));
            services.AddSingleton(Stub<IRequirementService>.Of((m, a) => m.Name == "GetAllAsync" ? Task.FromResult<IEnumerable<RequirementDto>>([requirement]) : throw new NotSupportedException(m.Name)));
            services.AddSingleton(Stub<ITestSetService>.Of((m, a) => m.Name == "GetAllAsync" ? Task.FromResult<IEnumerable<TestSetDto>>([]) : throw new NotSupportedException(m.Name)));
            services.AddSingleton(Stub<IObjectLabelService>.Of((m, a) => m.Name == "GetLabelsByObjectIdAsync"
                ? Task.FromResult<IEnumerable<ObjectLabelDto>>((Guid)a[0] == testCase.Id ? [new ObjectLabelDto { Name = "finance" }] : [])
                : throw new NotSupportedException(m.Name)));
        });
        await host.Publish(new TestCaseCreated { Id = Guid.NewGuid(), ProjectId = project, Name = "Stale", ObjKey = "PAY-9" });
        var user = Guid.NewGuid();
        using var _ = host.Services.GetRequiredService<IOperationContextAccessor>().SetScoped(c => c.WithTenant(Tenant, "acme").WithUserContext(new UserContext { UserId = user }));
        // The endpoint drops the rebuild's task; it is kept here, to wait for its last write.
        var reindex = host.Services.GetRequiredService<IReindexService>();
        Task rebuild = null;
        var controller = new SearchController(host.Services.GetRequiredService<ISearchServiceRead>(), NullLogger<SearchController>.Instance, Stub<IReindexService>.Of((m, a) =>
        {
            var result = m.Invoke(reindex, a);
            if (m.Name == nameof(IReindexService.RebuildIndexAsync))
                rebuild = (Task)result;
            return result;
        }));

        controller.RebuildIndex();
        // The rebuild runs on the test's one database context: its flag is polled first (no query),
        // and its record only once the rebuild is past its own queries.
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while ((bool)((OkObjectResult)controller.IsRebuilding().Result).Value)
        {
            Assert.True(DateTime.UtcNow < deadline, "the rebuild did not finish");
            await Task.Delay(50);
        }
        // The flag drops before the record's finish time is written on the same context.
        await rebuild.WaitAsync(TimeSpan.FromSeconds(10));
        SearchIndexDto last = null;
        for (; last == null; await Task.Delay(50))
        {
            Assert.True(DateTime.UtcNow < deadline, "the rebuild did not finish");
            last = (SearchIndexDto)((OkObjectResult)(await controller.GetLastRebuild()).Result).Value;
        }

        Assert.Equal(user, last.DoneBy);
        Assert.False((bool)((OkObjectResult)controller.IsRebuilding().Result).Value);
        Assert.Empty(await host.Search(project, "stale"));
        Assert.Equal(new[] { testCase.Id, requirement.Id }, (await host.Search(project, "refund")).Select(r => r.Id).OrderBy(i => i == testCase.Id ? 0 : 1));
        Assert.Equal(testCase.Id, Assert.Single(await host.Search(project, "finance")).Id);
    }

    /// <summary>
    /// The rebuild from the events log replays the logged messages that the search handles, in the
    /// order they were logged, skipping those it cannot read.
    /// </summary>
    [Fact]
    public async Task Rebuild_from_the_events_log_replays_logged_messages_in_order()
    {
        using var host = new SearchHost();
        var project = Guid.NewGuid();
        var id = Guid.NewGuid();
        var operations = host.Services.GetRequiredService<OperationsDbContext>();
        void Log(object message, int minute, string type = null) => operations.LoggedMessages.Add(new LoggedMessageEntity
        {
            Id = Guid.NewGuid(), Timestamp = new DateTime(2024, 1, 1, 0, minute, 0), MessageType = type ?? message.GetType().FullName, SerializedMessage = JsonConvert.SerializeObject(message),
        });
        Log(new TestCaseUpdated { Id = id, Name = "Second name", ObjKey = "OPS-1" }, 2);
        Log(new TestCaseCreated { Id = id, ProjectId = project, Name = "First name", ObjKey = "OPS-1" }, 1);
        Log(new { broken = true }, 3, typeof(TestCaseDeleted).FullName);
        operations.SaveChanges();
        using var _ = host.Services.GetRequiredService<IOperationContextAccessor>().SetScoped(c => c.WithTenant(Tenant, "acme").WithUserContext(new UserContext()));

        await host.Services.GetRequiredService<IReindexService>().RebuildIndexAsync(UiPath.TestManagementHub.Search.Abstractions.Enums.RebuildStrategy.FromEventsLog);

        Assert.Equal(id, Assert.Single(await host.Search(project, "second")).Id);
        Assert.Empty(await host.Search(project, "first"));
    }

    /// <summary>
    /// Without a Lucene index the search answers unavailable and finds nothing; an unknown provider
    /// stops the registration.
    /// </summary>
    [Fact]
    public async Task Other_providers_register_no_index()
    {
        using var host = new SearchHost(provider: "None");
        var search = host.Services.GetRequiredService<ISearchServiceRead>();

        Assert.False(search.ServiceAvailable());
        Assert.Empty(await host.Search(Guid.NewGuid(), "anything"));
        Assert.Null(host.Services.GetService<ISearchServiceWrite>());
        Assert.Throws<ArgumentOutOfRangeException>(() => new ServiceCollection().AddSearch(new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["Search:SearchProvider"] = "Elastic" }).Build()));
    }

    /// <summary>
    /// A search token must not be blank and must be as long as the settings ask, counted without
    /// the spaces around it.
    /// </summary>
    [Fact]
    public void Search_tokens_must_be_long_enough()
    {
        var validator = new SearchRequestValidator(Options.Create(new SearchConfiguration { SearchTokenMinLength = 3 }));

        Assert.False(validator.Validate(new SearchRequest { SearchToken = "   " }).IsValid);
        Assert.False(validator.Validate(new SearchRequest { SearchToken = " ab " }).IsValid);
        Assert.True(validator.Validate(new SearchRequest { SearchToken = "abc" }).IsValid);
    }
}
