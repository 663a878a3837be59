using System;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using Abp.Runtime.Session;
using Enterprise.Tests.P007;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Core.Web;
using UiPath.Scheduler.Core.BackgroundTasks;
using Xunit;

namespace Enterprise.Tests.P358;

public class MultiTenancyTests
{
    private static IUiBackgroundTaskRuntimeInfoBase Task(int? tenantId, long? userId, Guid? correlationId) =>
        Proxy.Of<IUiBackgroundTaskRuntimeInfoBase>(call => call.Method.Name switch
        {
            "get_TenantId" => tenantId,
            "get_UserId" => userId,
            "get_CorrelationId" => correlationId,
            _ => null
        });

    [Fact]
    public async Task TenantTaskHandlers_RunAsTheTasksTenantAndUser_WithItsCancellation_AndRestoreTheSessionAfter()
    {
        using var host = new CoreTestHost();
        var session = host.Resolve<IAbpSession>();
        var handler = new RecordingTaskHandler { AbpSession = session };
        using var cancellation = new CancellationTokenSource();

        await handler.ExecuteAsync("args", Task(3, 8, null), cancellation.Token);
        cancellation.Cancel();

        Assert.Equal((3, 8L, cancellation.Token), (handler.SeenTenant, handler.SeenUser, handler.SeenToken));
        Assert.Null(session.TenantId);
        await Assert.ThrowsAsync<OperationCanceledException>(() => handler.ExecuteAsync("args", Task(3, 8, null), cancellation.Token));
    }

    [Fact]
    public void TaskOptions_TakeTheContextsTenant_WithoutOverridingAnExplicitOne()
    {
        using var host = new CoreTestHost();
        var unitOfWorkManager = host.Resolve<IUnitOfWorkManager>();
        var correlation = Guid.NewGuid();

        using var unitOfWork = unitOfWorkManager.Begin();
        using (unitOfWorkManager.Current.SetTenantId(5))
        {
            Assert.Equal(5, (int?)new BackgroundTaskOptions().UseUowContext(unitOfWorkManager).TenantId);
            Assert.Equal(2, (int?)new BackgroundTaskOptions().WithTenant(2).UseUowContext(unitOfWorkManager).TenantId);
        }

        var fromTask = new BackgroundTaskOptions().WithTenant(2).WithUser(4).UseTaskContext(Task(7, null, correlation));
        Assert.Equal((7, (long?)null, correlation), ((int?)fromTask.TenantId, (long?)fromTask.UserId, fromTask.CorrelationId));

        var locked = new BackgroundTaskOptions { AcquiredTimeout = TimeSpan.FromMinutes(2) }.AsLocked();
        Assert.NotNull(locked.AcquiredBy);
        Assert.Equal(TimeSpan.FromMinutes(2), locked.AcquiredTimeout);
    }

    [Fact]
    public void TaskOptions_TakeTheRequestsContext_WithoutAnEmptyCorrelation()
    {
        Assert.Null(new BackgroundTaskOptions().UseRequestContext().TenantId);

        RequestContextProvider.SetContextData(6, 12);
        var options = new BackgroundTaskOptions().UseRequestContext();

        Assert.Equal((6, 12L, RequestContextProvider.Current.CorrelationId), ((int?)options.TenantId, (long?)options.UserId, options.CorrelationId));
    }

    [Fact]
    public async Task TheDatabaseSwitchers_PointTheUnitOfWorkAtTheHost()
    {
        using var host = new CoreTestHost();
        var unitOfWorkManager = host.Resolve<IUnitOfWorkManager>();

        using var unitOfWork = unitOfWorkManager.Begin();
        using (unitOfWorkManager.Current.SetTenantId(5))
        {
            var switcher = Assert.Single(await host.Resolve<ITenantManager>().GetDbSwitchers(unitOfWorkManager));
            using (switcher())
            {
                Assert.Null(unitOfWorkManager.Current.GetTenantId());
            }

            Assert.Equal(5, unitOfWorkManager.Current.GetTenantId());
        }
    }

    [Fact]
    public async Task StoredTenants_AreFoundByIdAndName_AsCacheItemsWithTheirKeys_AndTheSessionSwitchesFolders()
    {
        using var host = new CoreTestHost();
        host.Add<UiTenant, int>(new UiTenant { TenancyName = "acme", Name = "Acme", Key = "acme-key" }, new UiTenant { TenancyName = "old", Name = "Old", IsActive = false });
        var tenants = host.Resolve<ITenantManager>();

        Assert.True(await tenants.IsActiveAsync(1));
        Assert.False(await tenants.IsActiveAsync(2));
        Assert.False(await tenants.IsActiveAsync(3));
        Assert.Equal("acme-key", ((UiTenantCacheItem)host.Resolve<ITenantCache>().GetOrNull("acme")).Key);
        Assert.Null(host.Resolve<ITenantStore>().Find("nobody"));

        var session = host.Resolve<IUiSession>();
        using (session.UseOrganizationUnit(7))
        {
            Assert.Equal(7, session.OrganizationUnitId);
        }

        Assert.Empty(session.OrganizationUnitIds);
    }

    private sealed class RecordingTaskHandler : TenantBackgroundTaskHandlerBase<string, IUiBackgroundTaskRuntimeInfoBase>
    {
        public int? SeenTenant { get; private set; }

        public long? SeenUser { get; private set; }

        public CancellationToken SeenToken { get; private set; }

        protected override Task<BackgroundTaskResult> InternalExecuteAsync(string args, IUiBackgroundTaskRuntimeInfoBase backgroundTask)
        {
            (SeenTenant, SeenUser, SeenToken) = (AbpSession.TenantId, AbpSession.UserId, UiCancellationTokenProvider.Current);
            return System.Threading.Tasks.Task.FromResult<BackgroundTaskResult>(null);
        }
    }
}
