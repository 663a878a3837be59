using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Enterprise.Tests.P091;
using Enterprise.Tests.P444;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Attachment;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Attachment.Persistence;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Notification.Abstractions.Services;
using UiPath.TestManagementHub.ProjectMigration;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Persistence;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using ProjectDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.ProjectDto;

namespace Enterprise.Tests.P125;

/// <summary>
/// The project migration module as the web program registers it (AddProjectMigration, its mapping
/// profile and DbContext), with the attachment module that keeps its files, over SQLite in memory
/// and a storage folder of its own. The test management services of the project are answered by
/// one in-memory store: paged reads from its lists, creations recorded with a new id.
/// </summary>
internal sealed class MigrationJobHost : IDisposable
{
    private readonly string _connectionString = $"Data Source=p125-{Guid.NewGuid()};Mode=Memory;Cache=Shared";
    private readonly SqliteConnection _connection;

    public MigrationJobHost()
    {
        _connection = new SqliteConnection(_connectionString);
        _connection.Open();
        StorageRoot = Directory.CreateTempSubdirectory("p125-").FullName;
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Storage:Location"] = StorageRoot,
            ["Storage:Provider"] = "FileSystem",
            ["Storage:UploadSizeLimit"] = "10",
            ["Database:ConnectionStrings:TestManagementHub"] = "Server=unused",
            ["ProjectMigration:ProjectMigrationJobMaxRetryCount"] = "3",
            ["ProjectMigration:ProjectExportOutputBatchSize"] = "2",
        }).Build();

        var services = TmhTestServices.Create(mc =>
        {
            ProjectMigrationServiceProviderSetup.AddMappingProfiles(mc);
            AttachmentServiceProviderSetup.AddMappingProfiles(mc);
        });
        services.AddMemoryCache();
        services.AddAttachmentsConfig(configuration);
        services.AddAttachments(configuration);
        services.Configure<UiPath.TestManagementHub.Common.Configurations.ProjectMigrationConfiguration>(configuration.GetSection("ProjectMigration"));
        AttachmentServiceProviderSetup.AddDbContext(services, new DbContextOptionsBuilder().UseSqlite(_connectionString).Options);
        services.AddProjectMigration(configuration);
        services.AddDbContext(new DbContextOptionsBuilder().UseSqlite(_connectionString).Options);
        services.AddSingleton<IUnitOfWorkProvider>(s => new AttachmentTestHost.SqliteAppUnitOfWorkProvider(_connectionString, s.GetRequiredService<IContextPropertiesProvider>()));
        services.AddSingleton<ITenantInfoService>(Tenants);
        foreach (var type in new[]
        {
            typeof(ITestCaseService), typeof(ITestStepService), typeof(IRequirementService), typeof(ITestSetService),
            typeof(IObjectLabelService), typeof(ICustomFieldValueService), typeof(IDefectService), typeof(ITestExecutionService),
            typeof(UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces.ITestCaseLogService), typeof(UiPath.TestManagementHub.TestManagement.Services.ITestCaseLogService), typeof(ITestCaseLogQueryService), typeof(IProjectPermissionService), typeof(ITestStepLogService), typeof(IProjectService),
            typeof(IUserAuthService), typeof(INotificationService), typeof(IApplicationRoutingService),
        })
        {
            services.AddSingleton(type, Store.For(type));
        }
        Services = services.BuildServiceProvider();
        Services.GetRequiredService<AttachmentDbContext>().Database.EnsureCreated();
        // the second context's tables, in the same database
        Services.GetRequiredService<ProjectMigrationDbContext>().GetService<Microsoft.EntityFrameworkCore.Storage.IRelationalDatabaseCreator>().CreateTables();
        // the tenant's storage bucket, a folder of the file system storage
        Directory.CreateDirectory(Path.Combine(StorageRoot, TenantId.ToString()));
        Tenants.Tenants[TenantId] = new UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs.TenantDto(TenantId, "Default", Guid.NewGuid(), "Org");
        // the caller of the job controller: an administrator of the tenant
        Accessor.OperationContext.WithTenant(TenantId).WithUserContext(new UserContext { UserId = UserId, UserName = "tester", IsAdmin = true });
    }

    public string StorageRoot { get; }

    public Guid TenantId { get; } = Guid.NewGuid();

    public Guid UserId { get; } = Guid.NewGuid();

    public TestTenantInfoService Tenants { get; } = new();

    public TestManagementStore Store { get; } = new();

    public ServiceProvider Services { get; }

    public IOperationContextAccessor Accessor => Services.GetRequiredService<IOperationContextAccessor>();

    public T Get<T>() => Services.CreateScope().ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// A project of the store, active.
    /// </summary>
    public Guid AddProject(string name, string prefix)
    {
        var id = Guid.NewGuid();
        Store.Add(new ProjectDto { Id = id, Name = name, ProjectPrefix = prefix, IsActive = true });
        return id;
    }

    /// <summary>
    /// A queued job, as the job controller creates it.
    /// </summary>
    public Task<ProjectMigrationJobDto> CreateJobAsync(MigrationJobType type, Guid projectId, object options, ManifestDto manifest = null) =>
        Get<IProjectMigrationJobService>().CreateJobAsync(new CreateProjectMigrationJob
        {
            Type = type, ProjectId = projectId, Status = MigrationJobStatus.Queued, Options = JObject.FromObject(options),
            Manifest = manifest, TMRelativeUrl = "/projects",
        });

    public Task<ProjectMigrationJobDto> GetJobAsync(Guid id) => Get<IProjectMigrationJobService>().GetByIdAsync(id);

    public Task RunExportAsync(ProjectMigrationJobDto job) =>
        Get<ProjectExportBackgroundTaskHandler>().ExecuteAsync(new ProjectMigrationBackgroundTaskArgs { ProjectMigrationJob = job }, new ProjectMigrationBackgroundTask());

    public Task RunImportAsync(ProjectMigrationJobDto job) =>
        Get<ProjectImportBackgroundTaskHandler>().ExecuteAsync(new ProjectMigrationBackgroundTaskArgs { ProjectMigrationJob = job }, new ProjectMigrationBackgroundTask());

    public void Dispose()
    {
        Services.Dispose();
        _connection.Dispose();
        Directory.Delete(StorageRoot, true);
    }
}

/// <summary>
/// The test management side of a project in lists: each service interface is answered from them.
/// A paged read gives its page of the list of the result's item type (of the request's object
/// type where it names one); a method whose name starts with Create or Assign is recorded and
/// answers a new item of its result type with a new id; the rest answer their default.
/// </summary>
internal sealed class TestManagementStore
{
    private readonly Dictionary<Type, List<object>> _items = new();

    public List<(string Method, object Argument)> Created { get; } = new();

    public List<object> Notifications { get; } = new();

    public void Add(object item)
    {
        if (!_items.TryGetValue(item.GetType(), out var list))
            _items[item.GetType()] = list = new List<object>();
        list.Add(item);
    }

    public IEnumerable<T> Of<T>() => _items.TryGetValue(typeof(T), out var list) ? list.Cast<T>() : Enumerable.Empty<T>();

    public IEnumerable<T> CreatedWith<T>() => Created.Select(c => c.Argument).OfType<T>();

    public object For(Type type)
    {
        var proxy = DispatchProxy.Create(type, typeof(AttachmentTestHost.FakeProxy));
        ((AttachmentTestHost.FakeProxy)proxy).Answer = Answer;
        return proxy;
    }

    private object Answer(MethodInfo method, object[] args)
    {
        var result = method.ReturnType.IsGenericType ? method.ReturnType.GetGenericArguments()[0] : typeof(object);
        object value;
        if (result.IsGenericType && result.GetGenericTypeDefinition() == typeof(PagingModel<>))
        {
            value = Page(result, args[0]);
        }
        else if (method.Name.StartsWith("Create") || method.Name.StartsWith("Assign") || method.Name.StartsWith("Publish"))
        {
            Created.Add((method.Name, args.LastOrDefault(a => a is not Guid) ?? args.FirstOrDefault()));
            value = result == typeof(object) || result.IsAbstract || result.IsInterface ? null : Activator.CreateInstance(result);
            result.GetProperty("Id")?.SetValue(value, Guid.NewGuid());
        }
        else if (method.Name == nameof(IProjectService.GetByIdAsync) && result == typeof(ProjectDto))
        {
            value = Of<ProjectDto>().FirstOrDefault(p => p.Id == (Guid)args[0]);
        }
        else if (method.Name == nameof(IUserAuthService.GetUserByIdAsync))
        {
            value = new UserDto { Id = (Guid)args[0], UserName = "tester", FirstName = "Test" };
        }
        else if (method.Name == nameof(IApplicationRoutingService.GetFrontendAbsoluteUrl))
        {
            value = "http://tm.local" + args[0];
        }
        else
        {
            value = result.IsValueType && result != typeof(void) ? Activator.CreateInstance(result) : null;
        }

        if (method.ReturnType == typeof(Task))
            return Task.CompletedTask;
        if (!typeof(Task).IsAssignableFrom(method.ReturnType))
            return value;
        return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(result).Invoke(null, new[] { value });
    }

    private object Page(Type pagingType, object request)
    {
        var itemType = pagingType.GetGenericArguments()[0];
        var skip = (int?)request.GetType().GetProperty("Skip")?.GetValue(request) ?? 0;
        var top = (int?)request.GetType().GetProperty("Top")?.GetValue(request) ?? int.MaxValue;
        var objectType = request.GetType().GetProperty("ObjectType")?.GetValue(request);
        var all = (_items.TryGetValue(itemType, out var list) ? list : new List<object>())
            .Where(i => objectType == null || Equals(itemType.GetProperty("ObjectType")?.GetValue(i), objectType)).ToList();
        var page = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
        foreach (var item in all.Skip(skip).Take(top))
            page.Add(item);
        return Activator.CreateInstance(pagingType, all.Count, top, 1, page);
    }
}
