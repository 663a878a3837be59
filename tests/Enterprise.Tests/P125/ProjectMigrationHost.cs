using System;
using Enterprise.Tests.P091;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.ProjectMigration;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Domain;
using UiPath.TestManagementHub.ProjectMigration.Persistence;
using UiPath.TestManagementHub.ProjectMigration.Services;
using UiPath.TestManagementHub.WebApiCommon;

namespace Enterprise.Tests.P125;

/// <summary>
/// The migration's log services with their mapping profile and DbContext over SQLite in memory,
/// and one import job of a tenant to log against.
/// </summary>
internal sealed class ProjectMigrationHost : IDisposable
{
    public static readonly Guid Tenant = Guid.NewGuid();
    private readonly SqliteConnection _connection = new("DataSource=:memory:");

    public ServiceProvider Provider { get; }
    public Guid JobId { get; } = Guid.NewGuid();
    public Guid ProjectId { get; } = Guid.NewGuid();

    public ProjectMigrationHost()
    {
        _connection.Open();
        var services = TmhTestServices.Create(ProjectMigrationServiceProviderSetup.AddMappingProfiles);
        services.AddDbContext(new DbContextOptionsBuilder().UseSqlite(_connection).Options);
        services.AddTransient<IObjectMigrationLogService, ObjectMigrationLogService>()
            .AddTransient<IProjectMigrationStepLogService, ProjectMigrationStepLogService>();
        Provider = services.BuildServiceProvider();
        Get<IOperationContextAccessor>().OperationContext.WithTenant(Tenant);

        var db = Provider.GetRequiredService<ProjectMigrationDbContext>();
        db.Database.EnsureCreated();
        db.ProjectMigrationJobs.Add(new ProjectMigrationJobEntity
        {
            Id = JobId, ProjectId = ProjectId, TenantId = Tenant, Type = MigrationJobType.Import,
            Status = MigrationJobStatus.Queued, Created = DateTime.UtcNow, Updated = DateTime.UtcNow
        });
        db.SaveChanges();
    }

    public T Get<T>() => Provider.GetRequiredService<T>();

    public void Dispose()
    {
        Provider.Dispose();
        _connection.Dispose();
    }
}
