using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using Abp.EntityFramework;
using Abp.Timing;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Enterprise.Tests.P126;
using Enterprise.Tests.P262;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.BackgroundJobs.System;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Scheduling;
using UiPath.Orchestrator.Scheduling.Configuration;
using Xunit;

namespace Enterprise.Tests.P358;

/// <summary>
/// The orchestrator's context over SQLite with the stats schema: an in-memory database named after
/// the main one, attached to each connection the context opens.
/// </summary>
public class StatsSchemaContext : SqliteOrchestratorContext
{
    public StatsSchemaContext(string nameOrConnectionString) : base(nameOrConnectionString)
        => Database.Connection.StateChange += (connection, change) =>
        {
            if (change.CurrentState == ConnectionState.Open)
            {
                using var attach = ((DbConnection)connection).CreateCommand();
                attach.CommandText = $"ATTACH DATABASE '{StatsDatabase(nameOrConnectionString)}' AS stats";
                attach.ExecuteNonQuery();
            }
        };

    public static string StatsDatabase(string connectionString) => connectionString.Split('=', 2)[1].Split(';')[0].Replace("file:", "file:stats-");
}

public sealed class LicenseUsageAndErrorLogJobsTests : IDisposable
{
    private readonly QuartzConfiguration _quartz = new();
    private readonly CoreTestHost _host;
    private readonly SQLiteConnection _stats;

    public LicenseUsageAndErrorLogJobsTests()
    {
        _host = new CoreTestHost(ioc => ioc.IocContainer.Register(
            Component.For<ILazyComponentLoader>().ImplementedBy<LazyOfTComponentLoader>(),
            Component.For<IUiPathAbpQuartzConfiguration>().Instance(_quartz),
            Component.For<UiPathDbContext>().ImplementedBy<StatsSchemaContext>().LifestyleTransient().IsDefault()), typeof(ScheduledProcessTestModule));
        _stats = new SQLiteConnection("FullUri=" + StatsSchemaContext.StatsDatabase(_host.Resolve<ISettingsProvider>().GetConnectionString("Default")));
        _stats.Open();
    }

    [Fact]
    public async Task The_licence_usage_job_records_the_slots_held_per_tenant_and_robot_type_once_an_hour()
    {
        Sql("CREATE TABLE RobotLicenses (Id integer PRIMARY KEY, RobotType int, Slots int, TenantId int)");
        Sql("CREATE TABLE RobotLicenseStats (Id integer PRIMARY KEY, Timestamp datetime, RobotType int, MachineId bigint, TenantId int, UNIQUE (Timestamp, RobotType, TenantId))");
        Sql($"INSERT INTO RobotLicenses (RobotType, Slots, TenantId) VALUES ({(int)RobotType.Unattended}, 2, 1), ({(int)RobotType.Unattended}, 1, 1), ({(int)RobotType.NonProduction}, 1, 1), ({(int)RobotType.Unattended}, 4, 2)");

        await ScheduledProcessTests.RunSystemJobAsync<AggregateLicenseUsageStatsJob>(_host);
        await ScheduledProcessTests.RunSystemJobAsync<AggregateLicenseUsageStatsJob>(_host);

        Assert.Equal(
            new[] { $"1:{(int)RobotType.NonProduction}:1", $"1:{(int)RobotType.Unattended}:3", $"2:{(int)RobotType.Unattended}:4" },
            Query<string>("SELECT TenantId || ':' || RobotType || ':' || MachineId FROM RobotLicenseStats ORDER BY 1"));
    }

    [Fact]
    public async Task The_error_log_purge_deletes_the_error_logs_older_than_a_day()
    {
        Sql("CREATE TABLE stats.ErrorLogs (Id integer PRIMARY KEY, TimeStamp datetime)");
        Sql("INSERT INTO stats.ErrorLogs (TimeStamp) VALUES (@p0), (@p1)", Clock.Now.AddDays(-2), Clock.Now.AddHours(-1));

        await ScheduledProcessTests.RunSystemJobAsync<PurgeOldErrorLogsJob>(_host);

        Assert.Equal(new[] { 2L }, Query<long>("SELECT Id FROM stats.ErrorLogs"));
    }

    public void Dispose()
    {
        _quartz.Scheduler.Shutdown(false).Wait();
        _quartz.SystemScheduler.Shutdown(false).Wait();
        _host.Dispose();
        _stats.Dispose();
    }

    private void Sql(string sql, params object[] values) => _host.InUnitOfWork(() => Database.ExecuteSqlCommand(sql, values));

    private T[] Query<T>(string sql) => _host.InUnitOfWork(() => Database.SqlQuery<T>(sql).ToArray());

    private System.Data.Entity.Database Database => _host.Resolve<IDbContextProvider<UiPathDbContext>>().GetDbContext().Database;
}
