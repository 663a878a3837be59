using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Reporting.Abstractions.Events;
using UiPath.TestManagementHub.Reporting.Domain;
using UiPath.TestManagementHub.Reporting.Persistence;
using UiPath.TestManagementHub.Reporting.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using Xunit;

namespace Enterprise.Tests.P051;

public class ReportingJobsTests
{
    private static readonly DateTime Day = new(2026, 3, 2, 9, 0, 0);

    private static List<TestCaseResultDto> Cases(params (Result Result, bool Ended)[] cases) =>
        cases.Select(c => new TestCaseResultDto { TestCaseId = Guid.NewGuid(), Result = c.Result, ExecutionEnd = c.Ended ? Day : null }).ToList();

    private static ExecutionResultEntity Stored(ReportingTestHost host, Guid executionId) =>
        host.Get<ReportingDbContext>().ExecutionResults.SingleOrDefault(r => r.Id == executionId);

    [Fact]
    public async Task A_finished_run_is_stored_with_its_tally_and_announced()
    {
        using var host = new ReportingTestHost();
        using var tenant = host.Accessor.SetScoped(c => c.WithTenant(Guid.NewGuid()));
        var created = new List<ExecutionResultCreated>();
        host.Bus.Subscribe<ExecutionResultCreated>(new Collector<ExecutionResultCreated>(created));
        var run = new TestExecutionFinished
        {
            Id = Guid.NewGuid(), ProjectId = Guid.NewGuid(), ExecutionStart = Day, ExecutionFinished = Day.AddHours(1),
            // A case without an end is not executed whatever its result; any result but pass or fail is no result.
            TestCaseResults = Cases((Result.Passed, true), (Result.Passed, true), (Result.Failed, true), (Result.Passed, false), (Result.None, true)),
        };

        await host.Publish(run);

        var row = Stored(host, run.Id);
        Assert.Equal((2, 1, 1, 1), (row.Passed, row.Failed, row.NoResult, row.NotExecuted));
        Assert.Equal(Day, row.ReportingDate);
        Assert.Equal(run.Id, Assert.Single(created).TestExecutionId);
    }

    [Fact]
    public async Task An_overridden_result_replaces_the_counts_and_keeps_the_finish_time()
    {
        using var host = new ReportingTestHost();
        using var tenant = host.Accessor.SetScoped(c => c.WithTenant(Guid.NewGuid()));
        var run = new TestExecutionFinished { Id = Guid.NewGuid(), ProjectId = Guid.NewGuid(), ExecutionStart = Day, ExecutionFinished = Day.AddHours(1), TestCaseResults = Cases((Result.Failed, true)) };
        await host.Publish(run);

        await host.Publish(new TestExecutionResultOverriden { Id = run.Id, ProjectId = run.ProjectId, TestCaseResults = Cases((Result.Passed, true)) });

        var row = Stored(host, run.Id);
        Assert.Equal((1, 0), (row.Passed, row.Failed));
        Assert.Equal(Day.AddHours(1), row.ExecutionFinished);
    }

    [Fact]
    public async Task A_rerun_of_an_unknown_execution_creates_its_result_and_a_known_one_is_updated()
    {
        using var host = new ReportingTestHost();
        using var tenant = host.Accessor.SetScoped(c => c.WithTenant(Guid.NewGuid()));
        var rerun = new TestReExecutionFinished { Id = Guid.NewGuid(), ProjectId = Guid.NewGuid(), TestCaseResults = Cases((Result.Failed, true), (Result.Failed, true)) };

        await host.Publish(rerun);
        Assert.Equal(2, Stored(host, rerun.Id).Failed);

        rerun.TestCaseResults = Cases((Result.Passed, true));
        await host.Publish(rerun);
        var row = Stored(host, rerun.Id);
        Assert.Equal((1, 0), (row.Passed, row.Failed));
        Assert.Single(host.Get<ReportingDbContext>().ExecutionResults);
    }

    [Fact]
    public async Task Daily_and_weekly_progress_sum_the_runs_by_reporting_date_and_a_date_change_moves_a_run()
    {
        using var host = new ReportingTestHost();
        using var tenant = host.Accessor.SetScoped(c => c.WithTenant(Guid.NewGuid()));
        var project = Guid.NewGuid();
        var first = new TestExecutionFinished { Id = Guid.NewGuid(), ProjectId = project, ExecutionStart = Day, TestCaseResults = Cases((Result.Passed, true)) };
        var second = new TestExecutionFinished { Id = Guid.NewGuid(), ProjectId = project, ExecutionStart = Day, TestCaseResults = Cases((Result.Failed, true)) };
        var otherProject = new TestExecutionFinished { Id = Guid.NewGuid(), ProjectId = Guid.NewGuid(), ExecutionStart = Day, TestCaseResults = Cases((Result.Failed, true)) };
        foreach (var run in new[] { first, second, otherProject })
        {
            await host.Publish(run);
        }
        await host.Publish(new TestExecutionReportingDateChanged { Id = second.Id, ReportingDate = Day.AddDays(2) });

        var reporter = host.Get<IResultReporter>();
        var daily = (await reporter.GetAggregatedResultsAsync(project, Day.Date, Day.Date.AddDays(2), ReportDurationMode.DAY)).ToList();
        Assert.Equal(new[] { (1, 0), (0, 0), (0, 1) }, daily.Select(d => (d.Results.Passed, d.Results.Failed)));
        Assert.Equal(Day.Date.AddDays(1), daily[0].To);

        var weekly = (await reporter.GetAggregatedResultsAsync(project, Day.Date, Day.Date.AddDays(8), ReportDurationMode.WEEK)).ToList();
        Assert.Equal(new[] { (1, 1), (0, 0) }, weekly.Select(w => (w.Results.Passed, w.Results.Failed)));
        Assert.Empty(await reporter.GetAggregatedResultsAsync(project, Day, Day.AddDays(-1), ReportDurationMode.DAY));
    }

    [Fact]
    public async Task A_deleted_execution_takes_its_result_with_it()
    {
        using var host = new ReportingTestHost();
        using var tenant = host.Accessor.SetScoped(c => c.WithTenant(Guid.NewGuid()));
        var run = new TestExecutionFinished { Id = Guid.NewGuid(), ProjectId = Guid.NewGuid(), ExecutionStart = Day, TestCaseResults = Cases((Result.Passed, true)) };
        await host.Publish(run);

        await host.Publish(new TestExecutionDeleted { Id = run.Id });

        Assert.Null(Stored(host, run.Id));
    }

    private sealed class Collector<T>(List<T> events) : UiPath.TestManagementHub.Common.Messaging.IHandle<T> where T : UiPath.TestManagementHub.Common.Messaging.IEvent
    {
        public Task Handle(T message)
        {
            events.Add(message);
            return Task.CompletedTask;
        }
    }
}
