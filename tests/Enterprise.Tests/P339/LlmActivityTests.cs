using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Abstractions.Commands;
using UiPath.TestManagementHub.AISolutions.Abstractions.DTOs;
using UiPath.TestManagementHub.AISolutions.Abstractions.Enums;
using UiPath.TestManagementHub.AISolutions.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Persistence;
using UiPath.TestManagementHub.AISolutions.Services;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon;
using Xunit;

namespace Enterprise.Tests.P339;

public class LlmActivityTests
{
    private static readonly Guid Tenant = Guid.NewGuid();
    private static readonly Guid Project = Guid.NewGuid();
    private static readonly Guid Account = Guid.NewGuid();

    private static IDisposable InRequest(AISolutionsTestHost host) =>
        host.Services.GetRequiredService<IOperationContextAccessor>().SetScoped(c => c
            .WithTenant(Tenant, "acme-tenant").WithAccount(Account, "acme").WithProject(Project)
            .WithUserContext(new UserContext { UserId = Guid.NewGuid() }));

    private static ILlmActivityService ActivityService(AISolutionsTestHost host) =>
        host.Services.CreateScope().ServiceProvider.GetRequiredService<ILlmActivityService>();

    /// <summary>
    /// An activity is created for its object, found by the object, its response read only once it
    /// has succeeded (as the test cases it holds), and gone after deletion.
    /// </summary>
    [Fact]
    public async Task Activity_is_created_read_back_by_object_and_deleted()
    {
        using var host = new AISolutionsTestHost();
        using var _ = InRequest(host);
        var requirement = Guid.NewGuid();

        // A service instance reads through its own context, so each step takes a fresh one, as
        // each request of the program does.
        var created = await ActivityService(host).CreateLlmActivityAsync(new CreateLlmActivityCommand { ObjectId = requirement, ObjectType = ObjectType.Requirement, ActivityStatus = ActivityStatus.Pending });
        Assert.Null(await ActivityService(host).GetResponseByIdAsync(created.Id));

        await ActivityService(host).UpdateLlmActivityAsync(new UpdateLlmActivityCommand { Id = created.Id, ActivityStatus = ActivityStatus.Completed, Response = "[{\"TestCaseTitle\":\"Log in\",\"Steps\":[{\"ActionToPerform\":\"Open\",\"ExpectedBehaviour\":\"Shown\"}]}]" });

        var found = Assert.Single(await ActivityService(host).GetByObjectIdAsync(requirement));
        Assert.Equal((created.Id, ActivityStatus.Success), (found.Id, found.ActivityStatus));
        var testCase = Assert.Single((List<AITestCaseDto>)await ActivityService(host).GetResponseByIdAsync(created.Id));
        Assert.Equal("Shown", testCase.TestSteps.Single().ExpectedBehaviour);

        await ActivityService(host).DeleteLlmActivityAsync(new DeleteLlmActivityCommand { Id = created.Id });
        Assert.Empty(await ActivityService(host).GetByObjectIdAsync(requirement));
        await Assert.ThrowsAsync<CustomNotFoundException>(() => ActivityService(host).GetResponseByIdAsync(created.Id));
    }

    /// <summary>
    /// The request published for a requirement is taken off the bus: a pending activity is made and
    /// the generation task queued for the requirement's tenant, correlated with that activity.
    /// </summary>
    [Fact]
    public async Task Generation_request_on_the_bus_queues_the_generation_task()
    {
        using var host = new AISolutionsTestHost();
        using var _ = InRequest(host);
        var requirement = Guid.NewGuid();

        await host.Services.GetRequiredService<ISimpleServiceBus>().Publish(new GenerateTestCasesForRequirement { RequirementId = requirement });

        var activity = Assert.Single(await ActivityService(host).GetByObjectIdAsync(requirement));
        Assert.Equal(ActivityStatus.Pending, activity.ActivityStatus);
        var (handler, args, options) = Assert.Single(host.Tasks.Queued);
        var taskArgs = (GenerateTestCasesBackgroundTaskArgs)args;
        Assert.Equal(nameof(GenerateTestCasesBackgroundTaskHandler), handler);
        Assert.Equal((requirement, Project, activity.Id, Account, "acme-tenant"), (taskArgs.RequirementId, taskArgs.ProjectId, taskArgs.LlmActivityId, taskArgs.AccountId, taskArgs.TenantName));
        Assert.Equal((Tenant, activity.Id, 1), ((Guid)options.TenantId, options.CorrelationId.Value, options.MaxRetries.Value));
    }

    /// <summary>
    /// A pending activity whose task is still live is handed back without a second task; one whose
    /// task is gone is replaced by a new activity with a new task.
    /// </summary>
    [Fact]
    public async Task Pending_activity_is_reused_only_while_its_task_is_live()
    {
        using var host = new AISolutionsTestHost();
        using var _ = InRequest(host);
        var service = ActivityService(host);
        var request = new GenerateTestCasesForRequirement { RequirementId = Guid.NewGuid() };
        var first = await service.EnqueueGenerateTestCasesTaskAsync(request);

        host.Tasks.Counts[first.Id] = new BackgroundTaskCount { RunningCount = 1 };
        Assert.Equal(first.Id, (await service.EnqueueGenerateTestCasesTaskAsync(request)).Id);
        Assert.Single(host.Tasks.Queued);

        host.Tasks.Counts[first.Id] = new BackgroundTaskCount { FaultedCount = 1 };
        var second = await service.EnqueueGenerateTestCasesTaskAsync(request);
        Assert.NotEqual(first.Id, second.Id);
        Assert.Equal(second.Id, Assert.Single(await service.GetByObjectIdAsync(request.RequirementId)).Id);
        Assert.Equal(2, host.Tasks.Queued.Count);
    }

    /// <summary>
    /// The purge task removes, in every tenant, the requirement activities older than their seven
    /// days of retention and keeps the younger ones.
    /// </summary>
    [Fact]
    public async Task Purge_task_removes_expired_activities_of_all_tenants()
    {
        using var host = new AISolutionsTestHost();
        var accessor = host.Services.GetRequiredService<IOperationContextAccessor>();
        var ids = new List<Guid>();
        foreach (var (tenant, age) in new[] { (Guid.NewGuid(), 8), (Guid.NewGuid(), 8), (Guid.NewGuid(), 6) })
        {
            using (accessor.SetScoped(c => c.WithTenant(tenant, "t")))
            {
                ids.Add((await ActivityService(host).CreateLlmActivityAsync(new CreateLlmActivityCommand { ObjectId = Guid.NewGuid(), ObjectType = ObjectType.Requirement, ActivityStatus = ActivityStatus.Success })).Id);
                var db = host.Services.GetRequiredService<AISolutionsDbContext>();
                db.LlmActivities.Single(a => a.Id == ids.Last()).Created = DateTime.UtcNow.AddDays(-age);
                db.SaveChanges();
            }
        }

        var handler = ActivatorUtilities.CreateInstance<PurgeExpiredActivitiesTaskHandler>(host.Services.CreateScope().ServiceProvider);
        Assert.Same(BackgroundTaskResult.Ok, await handler.ExecuteAsync(new PurgeExpiredActivitiesTaskArgs(), new AISolutionsBackgroundTask()));

        using (accessor.SetScoped(c => c.WithTenantFilteringDisabled()))
        {
            Assert.Equal(new[] { ids[2] }, host.Services.GetRequiredService<AISolutionsDbContext>().LlmActivities.Select(a => a.Id).ToArray());
        }
    }

    /// <summary>
    /// At startup the first purge run is queued under the purge's correlation id, unless one is
    /// queued already; a purge run that ends for good queues the next one, one that will be retried
    /// does not, and nor does any other task.
    /// </summary>
    [Fact]
    public async Task Purge_runs_are_queued_at_startup_and_after_each_final_run()
    {
        using var host = new AISolutionsTestHost();
        var initializer = host.Services.GetServices<IBackgroundTaskInitializer>().OfType<AISolutionsTaskInitializer>().Single();
        await initializer.InitializeAsync(default);
        host.Tasks.Counts[PurgeExpiredActivitiesTaskHandler.BackgroundTaskCorrelationId] = new BackgroundTaskCount { ReadyCount = 1 };
        await initializer.InitializeAsync(default);
        var (handler, _, options) = Assert.Single(host.Tasks.Queued);
        Assert.Equal((nameof(PurgeExpiredActivitiesTaskHandler), PurgeExpiredActivitiesTaskHandler.BackgroundTaskCorrelationId), (handler, options.CorrelationId.Value));
        Assert.InRange(options.ScheduledTime.Value, DateTime.UtcNow.AddHours(11.9), DateTime.UtcNow.AddHours(12));

        var interceptor = host.Services.GetServices<IBackgroundTaskInterceptor<AISolutionsBackgroundTask>>().OfType<PurgeExpiredActivitiesTaskInterceptor>().Single();
        async Task Complete(string handlerType, BackgroundTaskResult result)
        {
            var task = new AISolutionsBackgroundTask { HandlerType = handlerType, CorrelationId = PurgeExpiredActivitiesTaskHandler.BackgroundTaskCorrelationId };
            await interceptor.HandleTaskCompletedAsync(new BackgroundTaskExecutionContext(task, null).SetResult(result));
        }

        await Complete(PurgeExpiredActivitiesTaskHandler.HandlerName, BackgroundTaskResult.Faulted(new Exception(), shouldRetry: true));
        await Complete(GenerateTestCasesBackgroundTaskHandler.HandlerName, BackgroundTaskResult.Faulted(new Exception()));
        Assert.Single(host.Tasks.Queued);
        await Complete(PurgeExpiredActivitiesTaskHandler.HandlerName, BackgroundTaskResult.Faulted(new Exception()));
        Assert.Equal(2, host.Tasks.Queued.Count);
        Assert.Equal(nameof(PurgeExpiredActivitiesTaskHandler), host.Tasks.Queued.Last().Handler);
    }
}
