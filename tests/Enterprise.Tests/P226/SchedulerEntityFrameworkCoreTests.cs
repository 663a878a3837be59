using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.Schedules.Cron;
using UiPath.Scheduler.Core.Schedules.Model;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore;
using UiPath.Scheduler.EntityFrameworkCore.Builders;
using UiPath.Scheduler.EntityFrameworkCore.Extensions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using Xunit;

namespace Enterprise.Tests.P226;

/// <summary>
/// A program's context over the scheduler tables, mapped by the part's model builders.
/// </summary>
public class SchedulerDbContext : DbContext
{
    // SQLite has no NEWID(): the schedule builder's own setter swaps in a GUID expression.
    private const string SqliteNewGuid =
        "upper(hex(randomblob(4))) || '-' || upper(hex(randomblob(2))) || '-' || upper(hex(randomblob(2))) || '-' || upper(hex(randomblob(2))) || '-' || upper(hex(randomblob(6)))";

    public SchedulerDbContext(DbContextOptions<SchedulerDbContext> options) : base(options)
    {
    }

    public DbSet<ScheduleInfo> Schedules => Set<ScheduleInfo>();
    public DbSet<BackgroundTaskInfo> BackgroundTasks => Set<BackgroundTaskInfo>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.ConfigureBackgroundTasks<BackgroundTaskInfo, Guid?, Guid?>(builder => builder
            .WithTableName("BackgroundTasks")
            .AddSchedules<ScheduleInfo>("Schedules")
            .WithPKGuidGenerator(SqliteNewGuid));
    }
}

/// <summary>
/// The factory a program hands to the provider; SQLite options on the unit of work's connection.
/// </summary>
public class SqliteDbContextFactory : IDbContextFactory
{
    public TDbContext CreateNewDbContext<TDbContext>(DbConnectionData dbConnectionData) where TDbContext : DbContext
        => (TDbContext)Activator.CreateInstance(typeof(TDbContext),
            new DbContextOptionsBuilder<TDbContext>().UseSqlite(dbConnectionData.Connection).Options)!;
}

public sealed class SchedulerEntityFrameworkCoreTests : IDisposable
{
    private const string ConnectionString = "scheduler";
    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    private readonly EFUnitOfWorkProvider _provider =
        new(() => new DbTransactionStrategy(), dbContextFactory: new SqliteDbContextFactory());

    public SchedulerEntityFrameworkCoreTests()
    {
        _connection.Open();
        using var db = NewContext();
        db.Database.EnsureCreated();
    }

    public void Dispose() => _connection.Dispose();

    private SchedulerDbContext NewContext() =>
        new(new DbContextOptionsBuilder<SchedulerDbContext>().UseSqlite(_connection).Options);

    private IUnitOfWork CreateUow(TransactionOption option = TransactionOption.Required)
    {
        var uow = _provider.Create(option);
        uow.UseConnectionData(new DbConnectionData(_connection, null), ConnectionString);
        return uow;
    }

    private static ScheduleInfo NewSchedule(string name, bool enabled = true)
    {
        var schedule = new ScheduleInfo();
        schedule.Initialize("P226.Report", "{\"Name\":\"" + name + "\"}", new CronScheduleOptions
        {
            Name = name,
            Enabled = enabled,
            Configuration = new CronScheduleConfig { CronExpression = "0 0 6 * * ?", TimeZoneId = "UTC" }
        });
        return schedule;
    }

    [Fact]
    public async Task Schedule_and_its_task_are_persisted_by_the_unit_of_work()
    {
        Guid scheduleId;
        using (var uow = CreateUow())
        {
            var db = uow.GetDbContext<SchedulerDbContext>(ConnectionString);
            var schedule = NewSchedule("daily");
            db.Schedules.Add(schedule);
            await uow.SaveChangesAsync();
            scheduleId = schedule.Id;

            db.BackgroundTasks.Add(new BackgroundTaskInfo
            {
                UniqueId = Guid.NewGuid(), HandlerType = "P226.Report", Arguments = "{}", ScheduleId = scheduleId
            });
            await uow.CompleteAsync();
        }

        Assert.NotEqual(Guid.Empty, scheduleId);
        using var check = NewContext();
        var stored = check.Schedules.Single();
        Assert.Equal(scheduleId, stored.Id);
        Assert.Equal("daily", stored.Name);
        Assert.True(stored.Enabled);
        Assert.Equal(CronScheduleOptions.SchedulerWellKnownName, stored.ScheduleType);
        Assert.Contains("0 0 6 * * ?", stored.Configuration);
        var task = check.BackgroundTasks.Single();
        Assert.Equal(scheduleId, task.ScheduleId);
        Assert.True(task.Id > 0);
    }

    [Fact]
    public async Task Saved_changes_are_rolled_back_when_the_unit_of_work_is_not_completed()
    {
        using (var uow = CreateUow())
        {
            uow.GetDbContext<SchedulerDbContext>(ConnectionString).Schedules.Add(NewSchedule("dropped"));
            await uow.SaveChangesAsync();
        }

        using var check = NewContext();
        Assert.Empty(check.Schedules);
    }

    [Fact]
    public async Task Inner_unit_of_work_shares_the_outer_context_and_leaves_it_alive()
    {
        using var outer = CreateUow();
        var outerDb = outer.GetDbContext<SchedulerDbContext>(ConnectionString);
        Assert.Same(outerDb, outer.GetDbContext<SchedulerDbContext>(ConnectionString));

        using (var inner = _provider.Create(TransactionOption.Required))
        {
            Assert.Same(outerDb, inner.GetDbContext<SchedulerDbContext>(ConnectionString));
        }

        outerDb.Schedules.Add(NewSchedule("kept"));
        await outer.CompleteAsync();

        using var check = NewContext();
        Assert.Equal("kept", check.Schedules.Single().Name);
    }

    [Fact]
    public void Context_access_is_refused_for_a_unit_of_work_without_contexts()
    {
        using var uow = new UnitOfWork(SqliteFactory.Instance, new DbTransactionStrategy(), new UnitOfWorkOptions());
        Assert.Throws<ArgumentException>(() => uow.GetDbContext<SchedulerDbContext>(ConnectionString));
    }

    [Fact]
    public void A_provider_built_without_a_context_factory_makes_sql_server_contexts()
    {
        using var uow = new EFUnitOfWorkProvider(() => new DbTransactionStrategy()).Create(TransactionOption.None);
        var db = uow.GetDbContext<SchedulerDbContext>("Server=localhost;Database=scheduler");
        Assert.Equal("Microsoft.EntityFrameworkCore.SqlServer", db.Database.ProviderName);
    }

    [Fact]
    public void Task_model_without_a_table_name_is_refused()
    {
        var builder = new BackgroundTasksModelBuilder<BackgroundTaskInfo, Guid?, Guid?>(null);
        Assert.Throws<ArgumentNullException>(() => builder.Build(new ModelBuilder()));
    }
}
