using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Enterprise.Tests.P226;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.Schedules.Model;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.UnitOfWork;
using Xunit;

namespace Enterprise.Tests.P063;

public class UnitOfWorkTests
{
    [Fact]
    public async Task No_op_unit_of_work_saves_its_context_then_runs_the_completion_handlers()
    {
        using var connection = new SqliteConnection("DataSource=:memory:");
        connection.Open();
        using var db = new SchedulerDbContext(new DbContextOptionsBuilder<SchedulerDbContext>().UseSqlite(connection).Options);
        db.Database.EnsureCreated();
        IUnitOfWork uow = new NoOpUnitOfWork(db);
        var seen = new List<int>();
        ((IAppUnitOfWork)uow).AddOnCompletedAsyncHandler(() => { seen.Add(db.Schedules.AsNoTracking().Count()); return Task.CompletedTask; });

        uow.GetDbContext<SchedulerDbContext>().Schedules.Add(new ScheduleInfo
        {
            Id = Guid.NewGuid(), Name = "nightly", HandlerType = "P063.Sync", Arguments = "{}", ScheduleType = "CronScheduler", Configuration = "{}"
        });
        await uow.CompleteAsync();

        Assert.Equal(new[] { 1 }, seen);
        Assert.Throws<NotSupportedException>(() => ((IAppUnitOfWork)uow).GetDbContext<DbContext>());
    }

    [Fact]
    public void Task_status_is_final_for_a_failure_without_retry_but_not_for_success_or_a_retried_failure()
    {
        bool IsFinal(BackgroundTaskResult result)
        {
            using var context = new BackgroundTaskExecutionContext(new BackgroundTaskInfo(), null);
            return context.SetResult(result).IsTaskStatusFinal();
        }

        Assert.False(IsFinal(BackgroundTaskResult.Ok));
        Assert.False(IsFinal(BackgroundTaskResult.Faulted(new InvalidOperationException(), shouldRetry: true)));
        Assert.True(IsFinal(BackgroundTaskResult.Faulted(new InvalidOperationException())));
    }
}
