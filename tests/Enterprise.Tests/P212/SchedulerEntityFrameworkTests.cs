using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Model;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.Schedules.Cron;
using UiPath.Scheduler.Core.Schedules.Model;
using UiPath.Scheduler.Core.TaskFlows.Model;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFramework.Builders;
using UiPath.Scheduler.EntityFramework.Extensions;
using UiPath.Scheduler.EntityFramework.IndexExtensions;
using UiPath.Scheduler.EntityFramework.Transactions;
using Xunit;

namespace Enterprise.Tests.P212;

/// <summary>
/// The served SQLite provider for EF6, registered in code (there is no config file on .NET).
/// </summary>
public class SqliteEf6Configuration : DbConfiguration
{
    public SqliteEf6Configuration()
    {
        SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
        SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
        SetProviderServices("System.Data.SQLite",
            (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
        // A context made from a bare connection string (a program's own factory) gets SQLite.
        SetDefaultConnectionFactory(new SqliteConnectionFactory());
    }

    /// <summary>
    /// One DbConfiguration per process: set before any test class uses EF6, so that every EF6
    /// context of the test run (whatever its assembly) shares it.
    /// </summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Load() => SetConfiguration(new SqliteEf6Configuration());

    private sealed class SqliteConnectionFactory : IDbConnectionFactory
    {
        public DbConnection CreateConnection(string nameOrConnectionString) => new SQLiteConnection(nameOrConnectionString);
    }
}

public class TaskData : TaskDataInfo<Guid?> { }

public class TaskAwaiter : AwaiterInfo<Guid?> { }

/// <summary>
/// A program's EF6 context over the scheduler tables, mapped by the part's model builders; the
/// part's DefaultDbContextFactory needs the (connection, owns connection) constructor.
/// </summary>
[DbConfigurationType(typeof(SqliteEf6Configuration))]
public class SchedulerDbContext : DbContext
{
    static SchedulerDbContext() => Database.SetInitializer<SchedulerDbContext>(null);

    public SchedulerDbContext(DbConnection connection, bool contextOwnsConnection)
        : base(connection, contextOwnsConnection)
    {
    }

    public DbSet<ScheduleInfo> Schedules { get; set; }
    public DbSet<BackgroundTaskInfo> BackgroundTasks { get; set; }
    public DbSet<TaskAwaiter> TaskAwaiters { get; set; }

    protected override void OnModelCreating(DbModelBuilder modelBuilder)
    {
        modelBuilder.ConfigureBackgroundTasks<BackgroundTaskInfo, Guid?, Guid?>(builder =>
        {
            builder.WithTableName("BackgroundTasks").AddSchedules<ScheduleInfo>("Schedules");
            builder.AddTaskData<TaskData>("TaskData");
            builder.AddTaskAwaiters<TaskAwaiter>("TaskAwaiters");
        });
    }
}

public sealed class SchedulerEntityFrameworkTests : IDisposable
{
    private const string ConnectionString = "scheduler";
    private const string CustomAnnotation = "http://schemas.microsoft.com/ado/2013/11/edm/customannotation:";
    private readonly SQLiteConnection _connection = new("Data Source=:memory:");
    private readonly EFUnitOfWorkProvider _provider = new(() => new DbTransactionStrategy());

    public SchedulerEntityFrameworkTests()
    {
        _connection.Open();
        // The SQLite provider writes no DDL: the tables are created from the mapped store model.
        using var db = new SchedulerDbContext(_connection, false);
        foreach (var set in StoreSets(db))
        {
            var type = set.ElementType;
            var columns = type.Properties.Select(p => $"[{p.Name}] {p.TypeName}"
                + (type.KeyMembers.Contains(p) ? (p.IsStoreGeneratedIdentity ? " PRIMARY KEY AUTOINCREMENT" : " PRIMARY KEY") : "")
                + (p.Nullable ? "" : " NOT NULL"));
            db.Database.ExecuteSqlCommand($"CREATE TABLE [{set.Table}] ({string.Join(", ", columns)})");
        }
    }

    public void Dispose() => _connection.Dispose();

    private static IEnumerable<EntitySet> StoreSets(DbContext db) =>
        ((IObjectContextAdapter)db).ObjectContext.MetadataWorkspace
            .GetItems<EntityContainer>(DataSpace.SSpace).SelectMany(c => c.EntitySets);

    private IUnitOfWork CreateUow(IUnitOfWorkFactory factory = null)
    {
        var uow = factory?.Create(TransactionOption.Required) ?? _provider.Create(TransactionOption.Required);
        uow.UseConnectionData(new DbConnectionData(_connection, null), ConnectionString);
        return uow;
    }

    private static ScheduleInfo NewSchedule(string name)
    {
        var schedule = new ScheduleInfo();
        schedule.Initialize("P212.Report", "{}", new CronScheduleOptions
        {
            Id = Guid.NewGuid(),
            Name = name,
            Configuration = new CronScheduleConfig { CronExpression = "0 0 6 * * ?", TimeZoneId = "UTC" }
        });
        return schedule;
    }

    [Fact]
    public async Task Schedule_and_its_task_are_persisted_by_the_unit_of_work()
    {
        var schedule = NewSchedule("daily");
        using (var uow = CreateUow())
        {
            var db = await uow.GetDbContextAsync<SchedulerDbContext>(ConnectionString);
            Assert.Same(db, uow.GetDbContext<SchedulerDbContext>(ConnectionString));
            db.Schedules.Add(schedule);
            db.BackgroundTasks.Add(new BackgroundTaskInfo
            {
                UniqueId = Guid.NewGuid(), HandlerType = "P212.Report", Arguments = "{}", ScheduleId = schedule.Id
            });
            await uow.CompleteAsync();
        }

        using var check = new SchedulerDbContext(_connection, false);
        var stored = check.Schedules.Single();
        Assert.Equal(schedule.Id, stored.Id);
        Assert.Equal("daily", stored.Name);
        Assert.Equal(CronScheduleOptions.SchedulerWellKnownName, stored.ScheduleType);
        Assert.Contains("0 0 6 * * ?", stored.Configuration);
        var task = check.BackgroundTasks.Single();
        Assert.Equal(schedule.Id, task.ScheduleId);
        Assert.True(task.Id > 0);
    }

    [Fact]
    public async Task Saved_changes_of_a_factory_unit_are_rolled_back_when_it_is_not_completed()
    {
        using (var uow = CreateUow(new EFUnitOfWorkFactory(() => new DbTransactionStrategy())))
        {
            uow.GetDbContext<SchedulerDbContext>(ConnectionString).Schedules.Add(NewSchedule("dropped"));
            await uow.SaveChangesAsync();
        }

        using var check = new SchedulerDbContext(_connection, false);
        Assert.Empty(check.Schedules);
    }

    [Fact]
    public async Task Inner_unit_of_work_shares_the_outer_context_and_leaves_it_alive()
    {
        using var outer = CreateUow();
        var outerDb = outer.GetDbContext<SchedulerDbContext>(ConnectionString);

        using (var inner = _provider.Create(TransactionOption.Required))
        {
            Assert.Same(outerDb, inner.GetDbContext<SchedulerDbContext>(ConnectionString));
        }

        outerDb.Schedules.Add(NewSchedule("kept"));
        await outer.CompleteAsync();

        using var check = new SchedulerDbContext(_connection, false);
        Assert.Equal("kept", check.Schedules.Single().Name);
    }

    [Fact]
    public async Task Unit_of_work_joins_the_connection_and_transaction_of_a_context_handed_in()
    {
        using var own = new SchedulerDbContext(_connection, false);
        using (var transaction = own.Database.BeginTransaction())
        {
            using (var uow = _provider.Create(TransactionOption.Required))
            {
                uow.UseDbContextConnection(own, ConnectionString);
                var db = uow.GetDbContext<SchedulerDbContext>(ConnectionString);
                Assert.NotSame(own, db);
                db.Schedules.Add(NewSchedule("joined"));
                await uow.CompleteAsync();
            }

            Assert.Equal("joined", own.Schedules.Single().Name);
            transaction.Rollback();
        }

        Assert.Empty(own.Schedules);
    }

    [Fact]
    public void Context_access_is_refused_for_units_without_contexts()
    {
        using var uow = new UnitOfWork(SQLiteFactory.Instance, new DbTransactionStrategy(), new UnitOfWorkOptions());
        Assert.Throws<ArgumentException>(() => uow.GetDbContext<SchedulerDbContext>(ConnectionString));
        Assert.Throws<ArgumentNullException>(() => ((IUnitOfWork)null).GetDbContext<SchedulerDbContext>(ConnectionString));
    }

    [Fact]
    public void Task_model_without_a_table_name_is_refused()
    {
        var builder = new BackgroundTasksModelBuilder<BackgroundTaskInfo, Guid?, Guid?>(null);
        Assert.Throws<ArgumentNullException>(() => builder.Build(new DbModelBuilder()));
    }

    /// <summary>
    /// The awaiter table's index annotations, as the model builder sets them, go through the
    /// migration generators that AddExtendedIndexSupport installs: filtered indexes with included
    /// columns in the scaffolded code, and their CREATE INDEX statement.
    /// </summary>
    [Fact]
    public void Extended_indexes_of_the_mapped_model_are_scaffolded_and_rendered_as_sql()
    {
        var configuration = new DbMigrationsConfiguration();
        configuration.AddExtendedIndexSupport();

        using var db = new SchedulerDbContext(_connection, false);
        var awaiters = StoreSets(db).Single(s => s.Table == "TaskAwaiters");
        var table = new CreateTableOperation("dbo.TaskAwaiters");
        foreach (var property in awaiters.ElementType.Properties)
        {
            var column = new ColumnModel(PrimitiveTypeKind.String) { Name = property.Name };
            foreach (var annotation in property.MetadataProperties.Where(m => m.Name.StartsWith(CustomAnnotation)))
                column.Annotations[annotation.Name.Substring(CustomAnnotation.Length)] = new AnnotationValues(null, annotation.Value);
            table.Columns.Add(column);
        }

        var code = configuration.CodeGenerator.Generate("0_Init", new[] { table }, null, "model", "P212", "Init").UserCode;
        Assert.Contains("CreateIndex(\"dbo.TaskAwaiters\", new[] { \"TaskFlowId\", \"Status\", \"AwaiterType\" }, name: \"IX_TaskAwaiters_TaskFlowId_Status_AwaiterType_Active\", "
            + "anonymousArguments: new { Filter = \"[Status] IN (0, 10)\", Include = \"[TenantId], [AwaitedId], [ContinuationTaskId], [TaskArgumentDelegateType], [TaskArgumentDelegateParams]\" });", code);
        Assert.Contains("CreateIndex(\"dbo.TaskAwaiters\", new[] { \"AwaitedReference\" }, name: \"IX_TaskAwaiters_AwaitedReference_Active\", "
            + "anonymousArguments: new { Filter = \"[Status] IN (0, 10) AND AwaitedReference IS NOT NULL\", Include = \"[TenantId], [Status]\" });", code);
        Assert.Contains("Id = c.String(defaultValueSql: \"NEWID()\")", code);
        Assert.DoesNotContain("IndexExtensions", code);
        Assert.DoesNotContain("DynamicDefaultValueSql", code);

        var index = new CreateIndexOperation(new { Filter = "[Status] IN (0, 10)", Include = "[TenantId]" })
        {
            Table = "dbo.TaskAwaiters", Name = "IX_Active", Columns = { "TaskFlowId", "Status" }
        };
        var sql = configuration.GetSqlGenerator("System.Data.SqlClient").Generate(new[] { index }, "2008").Single().Sql;
        Assert.Equal("CREATE INDEX [IX_Active] ON [dbo].[TaskAwaiters]([TaskFlowId], [Status]) INCLUDE ([TenantId]) WHERE [Status] IN (0, 10)", sql);
    }

    [Fact]
    public void Extended_index_without_a_name_is_refused_by_the_code_generator()
    {
        var column = new ColumnModel(PrimitiveTypeKind.String) { Name = "Reference" };
        column.Annotations["IndexExtensions"] = new AnnotationValues(null, new ExtendedIndexAnnotation(new ExtendedIndexAttribute()));
        var table = new CreateTableOperation("dbo.TaskData") { Columns = { column } };

        var configuration = new DbMigrationsConfiguration();
        configuration.AddExtendedIndexSupport();
        var error = Assert.Throws<ArgumentException>(() => configuration.CodeGenerator.Generate("0_Init", new[] { table }, null, "model", "P212", "Init"));
        Assert.Equal("Index must have an explicit name.", error.Message);
    }

    /// <summary>
    /// The migration code the extended generator scaffolds for an alteration of the column in dbo.TaskData.
    /// </summary>
    private static string ScaffoldAlter(ColumnModel column)
    {
        var configuration = new DbMigrationsConfiguration();
        configuration.AddExtendedIndexSupport();
        return configuration.CodeGenerator.Generate("1_Drop", new[] { new AlterColumnOperation("dbo.TaskData", column, false) }, null, "model", "P212", "Drop").UserCode;
    }

    [Fact]
    public void A_dropped_dynamic_default_is_scaffolded_as_a_column_without_default()
    {
        var column = new ColumnModel(PrimitiveTypeKind.String) { Name = "Id" };
        column.Annotations["DynamicDefaultValueSql"] = new AnnotationValues("NEWID()", null);

        var code = ScaffoldAlter(column);

        Assert.Contains("AlterColumn(\"dbo.TaskData\", \"Id\", c => c.String());", code);
        Assert.DoesNotContain("defaultValueSql", code);
    }

    [Fact]
    public void An_extended_index_removed_from_an_altered_column_is_dropped()
    {
        var column = new ColumnModel(PrimitiveTypeKind.String) { Name = "Reference" };
        column.Annotations["IndexExtensions"] = new AnnotationValues(new ExtendedIndexAnnotation(new ExtendedIndexAttribute("IX_Reference_Active")), null);

        var code = ScaffoldAlter(column);

        Assert.Contains("DropIndex(\"dbo.TaskData\", \"IX_Reference_Active\");", code);
    }
}
