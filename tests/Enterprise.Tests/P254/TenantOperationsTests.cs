using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using System.Reflection;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.TestManagement.Services.Impl;
using Microsoft.Extensions.Caching.Memory;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using Xunit;

namespace Enterprise.Tests.P254;

public class TenantOperationsTests
{
    private static readonly Guid Organization = Guid.NewGuid();

    /// <summary>The request's tenant, a row of the organization.</summary>
    private static async Task Provision(TestManagementHost host)
    {
        var db = host.Get<TestManagementDbContext>();
        db.Add(new TenantEntity { Id = TestManagementHost.Tenant, AccountId = Organization });
        await db.SaveChangesAsync();
    }

    /// <summary>
    /// The tenant service as the program builds it; the configuration and orchestrator services of
    /// other modules, which the host does not register, are stand-ins that refuse every call.
    /// </summary>
    private static TenantService Tenants(TestManagementHost host, IMemoryCache cache) => ActivatorUtilities.CreateInstance<TenantService>(host.Provider, cache,
        new ServiceProxy<IAggregatedConfigService>(DispatchProxy.Create<IAggregatedConfigService, TestManagementHost.RefusingProxy<IAggregatedConfigService>>()),
        new ServiceProxy<IOrchestratorSharedService>(DispatchProxy.Create<IOrchestratorSharedService, TestManagementHost.RefusingProxy<IOrchestratorSharedService>>()),
        new HttpContextAccessor());

    [Fact]
    public async Task A_tenant_drains_and_suspends_then_ends_maintenance_once_and_only_those_phases_start()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var maintenance = host.Get<IMaintenanceService>();
        var tenant = TestManagementHost.Tenant;
        Assert.Equal(MaintenanceState.None, (await maintenance.GetTenantMaintenanceInfoAsync(tenant)).State);

        await maintenance.StartAsync(MaintenanceState.Draining, tenant);
        Assert.Equal(MaintenanceState.Draining, (await maintenance.GetTenantMaintenanceInfoAsync(tenant)).State);
        await maintenance.StartAsync(MaintenanceState.Suspended, tenant);
        Assert.Equal(MaintenanceState.Suspended, Assert.Single(await maintenance.GetAllAsync()).State);

        await maintenance.EndAsync(tenant);
        Assert.Equal(MaintenanceState.None, (await maintenance.GetTenantMaintenanceInfoAsync(tenant)).State);
        Assert.Empty(await maintenance.GetAllAsync());
        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => maintenance.EndAsync(tenant));
        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => maintenance.StartAsync(MaintenanceState.None, tenant));
    }

    [Fact]
    public async Task A_tenant_suspended_without_a_drain_ends_maintenance()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var maintenance = host.Get<IMaintenanceService>();
        var tenant = TestManagementHost.Tenant;

        await maintenance.StartAsync(MaintenanceState.Suspended, tenant);
        await maintenance.EndAsync(tenant);

        Assert.Equal(MaintenanceState.None, (await maintenance.GetTenantMaintenanceInfoAsync(tenant)).State);
    }

    [Fact]
    public async Task A_tenant_move_starts_once_while_running_and_ends_only_in_an_end_state()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        ITenantMoveService moves = ActivatorUtilities.CreateInstance<TenantMoveService>(host.Provider, (ITenantInfoService)Tenants(host, new MemoryCache(new MemoryCacheOptions())));
        var tenant = TestManagementHost.Tenant;
        await Assert.ThrowsAsync<CustomNotFoundException>(() => moves.StartAsync(new StartTenantMove { TenantId = Guid.NewGuid(), OperationId = Guid.NewGuid() }));
        await Provision(host);

        var started = await moves.StartAsync(new StartTenantMove { TenantId = tenant, OperationId = Guid.NewGuid() });
        var restarted = await moves.StartAsync(new StartTenantMove { TenantId = tenant, OperationId = Guid.NewGuid() });
        Assert.Equal(started.Id, restarted.Id);
        Assert.Equal(TenantMoveState.Running, (await moves.GetTenantMoveAsync(tenant)).State);

        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => moves.EndAsync(new EndTenantMove { TenantId = tenant, State = TenantMoveState.Running }));
        var ended = await moves.EndAsync(new EndTenantMove { TenantId = tenant, State = TenantMoveState.Succeeded });
        Assert.Equal(TenantMoveState.Succeeded, ended.State);
        await Assert.ThrowsAsync<CustomNotFoundException>(() => moves.EndAsync(new EndTenantMove { TenantId = tenant, State = TenantMoveState.Failed }));
    }

    [Fact]
    public async Task The_steps_of_a_tenant_move_are_listed()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        ITenantMoveService moves = ActivatorUtilities.CreateInstance<TenantMoveService>(host.Provider, (ITenantInfoService)Tenants(host, new MemoryCache(new MemoryCacheOptions())));
        ITenantMoveStepService steps = ActivatorUtilities.CreateInstance<TenantMoveStepService>(host.Provider, moves);
        var tenant = TestManagementHost.Tenant;
        await Provision(host);
        await moves.StartAsync(new StartTenantMove { TenantId = tenant, OperationId = Guid.NewGuid() });
        await steps.CreateStepAsync(new CreateTenantMoveStep { TenantId = tenant, Name = "copy", State = "Running", Arguments = "{}" });

        Assert.Equal("copy", Assert.Single(await steps.GetStepsAsync(tenant)).Name);
    }

    [Fact]
    public async Task A_tenant_is_decommissioned_and_restored_only_by_its_organization_and_not_hard_deleted_while_live()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var cache = new MemoryCache(new MemoryCacheOptions());
        var tenants = Tenants(host, cache);
        ITenantDecommissionService decommission = ActivatorUtilities.CreateInstance<TenantDecommissionService>(host.Provider, cache, (ITenantService)tenants);
        var tenant = TestManagementHost.Tenant;
        await Provision(host);

        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => decommission.DecommissionTenantAsync(new DecommissionTenant { TenantId = tenant, OrganizationId = Organization, IsHardDelete = true }));
        await Assert.ThrowsAsync<TenantDecommissionException>(() => decommission.RestoreTenantAsync(new RestoreTenant { TenantId = tenant, OrganizationId = Guid.NewGuid() }));
        await decommission.DecommissionTenantAsync(new DecommissionTenant { TenantId = tenant, OrganizationId = Guid.NewGuid() });
        Assert.NotNull(await tenants.GetByIdAsync(tenant));

        var deleted = await decommission.DecommissionTenantAsync(new DecommissionTenant { TenantId = tenant, OrganizationId = Organization });
        Assert.NotNull(deleted.OperationId);
        Assert.Null(await tenants.GetByIdAsync(tenant));
    }
}
