using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Enterprise.Tests.P091;
using Enterprise.Tests.P444;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Services;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.Platform.Rbac;
using UiPath.Platform.Rbac.Domain;
using UiPath.Platform.Rbac.Persistence;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.Platform.Services;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace Enterprise.Tests.P254;

/// <summary>
/// The test management module as the web program joins it (its setup's registrations, mapping
/// profiles and DbContext) and the platform's role services with their own DbContext, over SQLite
/// in memory; the signed-in user is the one user the user module knows, and the services of other
/// modules that its jobs here do not reach are stand-ins that refuse every call.
/// </summary>
internal sealed class TestManagementHost : IDisposable
{
    private const string FastGuid = "(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";
    private const string RbacFastGuid = "(rbac.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";
    private const string SqliteGuid = "(upper(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6))))";

    public static readonly Guid Tenant = Guid.NewGuid();
    public static readonly Guid User = Guid.NewGuid();
    public static readonly Guid IdentityUser = Guid.NewGuid();
    private static readonly UserDto Ada = new() { Id = User, UserName = "ada", IdentityProviderId = IdentityUser, IsActive = true };
    /// <summary>A second user the user module knows.</summary>
    public static readonly UserDto Bob = new() { Id = Guid.NewGuid(), UserName = "bob", IdentityProviderId = Guid.NewGuid(), IsActive = true };

    private readonly string _connectionString = $"Data Source=p254-{Guid.NewGuid()};Mode=Memory;Cache=Shared";
    private readonly string _rbacConnectionString = $"Data Source=p254-rbac-{Guid.NewGuid()};Mode=Memory;Cache=Shared";
    private readonly SqliteConnection _connection;
    private readonly SqliteConnection _rbacConnection;

    public ServiceProvider Provider { get; }

    public TestManagementHost(params (string Key, string Value)[] settings) : this(null, settings)
    {
    }

    /// <summary>
    /// A host whose program also registers what <paramref name="configure"/> adds (the services
    /// that the web program registers beside the module's), with the settings given.
    /// </summary>
    public TestManagementHost(Action<IServiceCollection, IConfiguration> configure, params (string Key, string Value)[] settings)
    {
        _connection = new SqliteConnection(_connectionString);
        _connection.Open();
        _rbacConnection = new SqliteConnection(_rbacConnectionString);
        _rbacConnection.Open();
        var values = new Dictionary<string, string>
        {
            ["Database:ConnectionStrings:TestManagementHub"] = "Server=127.0.0.1;Database=tm",
            ["ApplicationConfiguration:MaxObjectCountPerRequest"] = "3",
            ["ApplicationConfiguration:MaxItemCountPerObject"] = "3",
        };
        foreach (var (key, value) in settings)
        {
            values[key] = value;
        }
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(values).Build();

        var services = TmhTestServices.Create(mc =>
        {
            TestManagementServiceProviderSetup.AddMappingProfiles(mc);
            RbacServiceSetup.AddMappingProfiles(mc);
            UiPath.TestManagementHub.UserManagement.UserManagementServiceProviderSetup.AddMappingProfiles(mc);
        });
        // the program's contexts load navigations lazily
        TestManagementServiceProviderSetup.AddDbContext(services, new DbContextOptionsBuilder().UseSqlite(_connectionString).UseLazyLoadingProxies().Options);
        RbacServiceSetup.AddDbContext(services, new DbContextOptionsBuilder().UseSqlite(_rbacConnectionString).Options);
        RbacServiceSetup.AddRbacServices(services);
        services.AddHttpClient();
        services.AddTestManagement(configuration);
        services.AddConfig<ApplicationConfiguration>(configuration)
            .AddConfig<SearchConfiguration>(configuration)
            .AddConfig<StorageConfiguration>(configuration)
            .AddSingleton(Refusing<IFeatureFlagService>())
            .AddSingleton(Options.Create(new IdentityServerConfiguration()))
            .AddSingleton<IRbacContext, RbacContext>()
            .AddSingleton(AttachmentTestHost.Fake<IUserService>((method, args) => method.Name switch
            {
                nameof(IUserService.GetUserByIdAsync) => Task.FromResult(new[] { Ada, Bob }.Single(u => u.Id == (Guid)args[0])),
                nameof(IUserService.GetMultipleUsersByIdentityProviderIdsAsync) or nameof(IUserService.GetMultipleUsersByIdsAsync) =>
                    Task.FromResult<IEnumerable<UserDto>>(new[] { Ada, Bob }.Where(u => ((IEnumerable<Guid>)args[0]).Contains(u.IdentityProviderId.Value) || ((IEnumerable<Guid>)args[0]).Contains(u.Id)).ToList()),
                _ => throw new NotSupportedException(method.Name)
            }))
            .AddSingleton(Refusing<IUserAuthService>())
            .AddSingleton<ITmhTelemetry>(new ServiceFacadeTests.Telemetry());
        services.AddSingleton<IUnitOfWorkProvider>(s => new AttachmentTestHost.SqliteAppUnitOfWorkProvider(_connectionString, s.GetRequiredService<IContextPropertiesProvider>(), lazyLoading: true));
        configure?.Invoke(services, configuration);
        AddRefusingForUnregistered(services);
        Provider = services.BuildServiceProvider();

        var db = Provider.GetRequiredService<TestManagementDbContext>();
        // an object id names a test case, requirement, test set... of its object type: the
        // database holds no foreign key for it, the model's navigations aside
        db.Database.ExecuteSqlRaw(Regex.Replace(db.Database.GenerateCreateScript().Replace(FastGuid, SqliteGuid),
            @",\s*CONSTRAINT ""\w+"" FOREIGN KEY \(""ObjectId""\) REFERENCES ""\w+"" \(""\w+""\)( ON DELETE \w+( \w+)?)?", ""));
        var rbac = Provider.GetRequiredService<RbacDbContext>();
        rbac.Database.ExecuteSqlRaw(rbac.Database.GenerateCreateScript().Replace(RbacFastGuid, SqliteGuid));
        // the built-in project roles, as the migrations insert them
        rbac.AddRange(new[] { "Project Owner", "Test Manager", "Read Only" }.Select(name =>
            new RoleEntity { Id = Guid.NewGuid(), Name = name, ResourceType = "Project", Created = DateTime.UtcNow, Updated = DateTime.UtcNow }));
        rbac.SaveChanges();
    }

    public T Get<T>() => Provider.GetRequiredService<T>();

    /// <summary>
    /// A project of the tenant, created through the project service.
    /// </summary>
    public async Task<Guid> AddProject(string prefix) =>
        (await Get<IProjectService>().CreateAsync(new CreateProject { Name = prefix, ProjectPrefix = prefix })).Id;

    /// <summary>
    /// The operation context of a request of the tenant by a signed-in, licensed user.
    /// </summary>
    public IDisposable Request(Guid? project = null) =>
        Get<IOperationContextAccessor>().SetScoped(c => c.WithTenant(Tenant, "acme").WithProject(project)
            .WithUserContext(new UserContext { UserId = User, IdentityProviderId = IdentityUser, UserName = "ada", IsLicensed = true }));

    public void Dispose()
    {
        Provider.Dispose();
        _connection.Dispose();
        _rbacConnection.Dispose();
    }

    /// <summary>
    /// A service of another module that the jobs tested here must not call.
    /// </summary>
    private static T Refusing<T>() where T : class => DispatchProxy.Create<T, RefusingProxy<T>>();

    /// <summary>
    /// Every interface that a registered class takes and that nothing registers (the services of
    /// the modules outside this one) gets a refusing stand-in.
    /// </summary>
    private static void AddRefusingForUnregistered(IServiceCollection services)
    {
        bool Registered(Type type) => services.Any(s => s.ServiceType == type
            || (type.IsGenericType && s.ServiceType == type.GetGenericTypeDefinition()));
        var create = typeof(TestManagementHost).GetMethod(nameof(Refusing), BindingFlags.NonPublic | BindingFlags.Static);
        var wanted = services.Select(s => s.ImplementationType)
            .Where(t => t is { IsGenericTypeDefinition: false })
            .SelectMany(t => t.GetConstructors().SelectMany(c => c.GetParameters()).Select(p => p.ParameterType))
            .Where(t => t.IsInterface && !t.ContainsGenericParameters && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
            .Distinct().ToList();
        foreach (var type in wanted.Where(t => !Registered(t)))
        {
            services.AddSingleton(type, create.MakeGenericMethod(type).Invoke(null, null));
        }
    }

    public class RefusingProxy<T> : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            throw new NotSupportedException($"{typeof(T).Name}.{targetMethod.Name} is not part of this test.");
    }
}
