using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Enterprise.Tests.P091;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace Enterprise.Tests.P254;

/// <summary>
/// The test management module as the web program joins it (its setup's registrations, mapping
/// profiles and DbContext), over SQLite in memory; the services of other modules that its jobs
/// here do not reach are stand-ins that refuse every call.
/// </summary>
internal sealed class TestManagementHost : IDisposable
{
    private const string FastGuid = "(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";
    private const string SqliteGuid = "(upper(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6))))";

    public static readonly Guid Tenant = Guid.NewGuid();
    public static readonly Guid User = Guid.NewGuid();

    private readonly SqliteConnection _connection = new("DataSource=:memory:");

    public ServiceProvider Provider { get; }

    public TestManagementHost(params (string Key, string Value)[] settings)
    {
        _connection.Open();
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

        var services = TmhTestServices.Create(TestManagementServiceProviderSetup.AddMappingProfiles);
        TestManagementServiceProviderSetup.AddDbContext(services, new DbContextOptionsBuilder().UseSqlite(_connection).Options);
        services.AddTestManagement(configuration);
        services.AddConfig<ApplicationConfiguration>(configuration)
            .AddConfig<SearchConfiguration>(configuration)
            .AddConfig<StorageConfiguration>(configuration)
            .AddSingleton(Refusing<IFeatureFlagService>())
            .AddSingleton(Refusing<IUserService>())
            .AddSingleton(Refusing<ITmhTelemetry>());
        Provider = services.BuildServiceProvider();

        var db = Provider.GetRequiredService<TestManagementDbContext>();
        db.Database.ExecuteSqlRaw(db.Database.GenerateCreateScript().Replace(FastGuid, SqliteGuid));

        foreach (var handler in Provider.GetServices<ISubscriberRegistrar>())
        {
            handler.StartSubscribing();
        }
    }

    public T Get<T>() => Provider.GetRequiredService<T>();

    /// <summary>
    /// The operation context of a request of the tenant by a signed-in, licensed user.
    /// </summary>
    public IDisposable Request() =>
        Get<IOperationContextAccessor>().SetScoped(c => c.WithTenant(Tenant, "acme")
            .WithUserContext(new UserContext { UserId = User, UserName = "ada", IsLicensed = true }));

    public void Dispose()
    {
        Provider.Dispose();
        _connection.Dispose();
    }

    /// <summary>
    /// A service of another module that the jobs tested here must not call.
    /// </summary>
    private static T Refusing<T>() where T : class => DispatchProxy.Create<T, RefusingProxy<T>>();

    public class RefusingProxy<T> : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            throw new NotSupportedException($"{typeof(T).Name}.{targetMethod.Name} is not part of this test.");
    }
}
