using System;
using System.Linq;
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.Infrastructure;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.Schedules.Model;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using Xunit;

namespace Enterprise.Tests.P202;

// A program's migrations of its task and schedule tables, in the order the validator expects.
public class TenantTask : BackgroundTaskInfo<Guid?, long?> { }

[Migration(202_001)]
public class TenantTaskCreateTable : MigrationBackgroundTaskCreateTable<TenantTask, Guid?, long?>
{
    public TenantTaskCreateTable() : base("TenantTasks", "sched") { }
}

[Migration(202_002)]
public class TenantTaskDeduplication : MigrationBackgroundTaskAddDeduplicationScope<TenantTask, Guid?, long?>
{
    public TenantTaskDeduplication() : base("TenantTasks", "sched") { }
}

[Migration(202_003)]
public class TenantTaskScheduleSupport : MigrationBackgroundTaskAddScheduleSupport<TenantTask, Guid?, long?>
{
    public TenantTaskScheduleSupport() : base("TenantTasks", "sched") { }
}

[Migration(202_004)]
public class TenantTaskContextProperties : MigrationBackgroundTasksAddContextPropertiesColumn<TenantTask, Guid?, long?>
{
    public TenantTaskContextProperties() : base("TenantTasks", "sched") { }
}

[Migration(202_005)]
public class TenantScheduleCreateTable : MigrationBackgroundTaskScheduleCreateTable<ScheduleInfo, Guid?>
{
    public TenantScheduleCreateTable() : base("Schedules", "sched", "NEWSEQUENTIALID()") { }
}

// Another program whose deduplication step was given a version after the schedule step.
public class ReorderedTask : BackgroundTaskInfo { }

[Migration(202_101)]
public class ReorderedCreateTable : MigrationBackgroundTaskCreateTable<ReorderedTask, Guid?, Guid?>
{
    public ReorderedCreateTable() : base("Tasks") { }
}

[Migration(202_103)]
public class ReorderedDeduplication : MigrationBackgroundTaskAddDeduplicationScope<ReorderedTask, Guid?, Guid?>
{
    public ReorderedDeduplication() : base("Tasks") { }
}

[Migration(202_102)]
public class ReorderedScheduleSupport : MigrationBackgroundTaskAddScheduleSupport<ReorderedTask, Guid?, Guid?>
{
    public ReorderedScheduleSupport() : base("Tasks") { }
}

[Migration(202_104)]
public class ReorderedContextProperties : MigrationBackgroundTasksAddContextPropertiesColumn<ReorderedTask, Guid?, Guid?>
{
    public ReorderedContextProperties() : base("Tasks") { }
}

// A program that never added the context properties step.
public class IncompleteTask : BackgroundTaskInfo { }

[Migration(202_201)]
public class IncompleteCreateTable : MigrationBackgroundTaskCreateTable<IncompleteTask, Guid?, Guid?>
{
    public IncompleteCreateTable() : base("Tasks") { }
}

[Migration(202_202)]
public class IncompleteDeduplication : MigrationBackgroundTaskAddDeduplicationScope<IncompleteTask, Guid?, Guid?>
{
    public IncompleteDeduplication() : base("Tasks") { }
}

[Migration(202_203)]
public class IncompleteScheduleSupport : MigrationBackgroundTaskAddScheduleSupport<IncompleteTask, Guid?, Guid?>
{
    public IncompleteScheduleSupport() : base("Tasks") { }
}

public class SchedulerMigrationTests
{
    private static IMigrationContext Up(IMigration migration)
    {
        var context = new MigrationContext(null, null, null);
        migration.GetUpExpressions(context);
        return context;
    }

    private static string UpSql(IMigration migration) =>
        Assert.IsType<ExecuteSqlStatementExpression>(Assert.Single(Up(migration).Expressions)).SqlStatement;

    [Fact]
    public void Task_table_takes_its_key_column_types_from_the_tenant_and_user_keys()
    {
        var sql = UpSql(new TenantTaskCreateTable());

        Assert.Contains("CREATE TABLE sched.TenantTasks(", sql);
        Assert.Contains("TenantId UNIQUEIDENTIFIER NULL", sql);
        Assert.Contains("UserId BIGINT NULL", sql);
        Assert.Contains("CONSTRAINT PK_TenantTasks PRIMARY KEY NONCLUSTERED (Id)", sql);
    }

    [Fact]
    public void Deduplication_and_schedule_steps_name_their_indexes_after_the_table()
    {
        Assert.Contains("CREATE NONCLUSTERED INDEX [IX_TenantTasks_DeduplicationScope_HandlerType] ON sched.TenantTasks",
            UpSql(new TenantTaskDeduplication()));
        var scheduleSupport = new TenantTaskScheduleSupport();
        Assert.Contains("CREATE NONCLUSTERED INDEX [IX_TenantTasks_ScheduleId] ON sched.TenantTasks", UpSql(scheduleSupport));

        var down = new MigrationContext(null, null, null);
        scheduleSupport.GetDownExpressions(down);
        Assert.Contains("DROP COLUMN ScheduleId",
            Assert.IsType<ExecuteSqlStatementExpression>(Assert.Single(down.Expressions)).SqlStatement);
    }

    [Fact]
    public void Context_properties_step_adds_a_nullable_column_in_the_schema()
    {
        var column = Assert.Single(Up(new TenantTaskContextProperties()).Expressions.OfType<CreateColumnExpression>());

        Assert.Equal(("sched", "TenantTasks", "ContextProperties"), (column.SchemaName, column.TableName, column.Column.Name));
        Assert.True(column.Column.IsNullable);
        Assert.Equal(int.MaxValue, column.Column.Size);
    }

    [Fact]
    public void Schedule_table_uses_the_given_key_generator()
    {
        var sql = UpSql(new TenantScheduleCreateTable());

        Assert.Contains("CREATE TABLE [sched].[Schedules](", sql);
        Assert.Contains("CONSTRAINT DF_Schedules_Id DEFAULT (NEWSEQUENTIALID())", sql);
        Assert.Contains("[TenantId] UNIQUEIDENTIFIER NULL", sql);
    }

    [Fact]
    public void Validators_accept_the_steps_in_order()
    {
        BackgroundTaskMigrationValidator.Validate<TenantTask>(typeof(SchedulerMigrationTests).Assembly);
        BackgroundTaskScheduleMigrationValidator.Validate<ScheduleInfo, Guid?>(typeof(SchedulerMigrationTests).Assembly);
    }

    [Fact]
    public void Validator_refuses_a_step_out_of_order()
    {
        var error = Assert.Throws<Exception>(() =>
            BackgroundTaskMigrationValidator.Validate<ReorderedTask>(typeof(SchedulerMigrationTests).Assembly));
        Assert.Contains("is out of order", error.Message);
    }

    [Fact]
    public void Validator_refuses_a_missing_step()
    {
        var error = Assert.Throws<Exception>(() =>
            BackgroundTaskMigrationValidator.Validate<IncompleteTask>(typeof(SchedulerMigrationTests).Assembly));
        Assert.StartsWith("Missing migration implementation for MigrationBackgroundTasksAddContextPropertiesColumn", error.Message);
    }
}
