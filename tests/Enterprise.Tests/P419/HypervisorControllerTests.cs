using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Runtime.Caching;
using Castle.Core.Logging;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P007;
using Enterprise.Tests.P358;
using UiPath.Hypervisor.Client.Models;
using UiPath.Orchestrator.CloudRobots.AutoScale;
using UiPath.Orchestrator.CloudRobots.Controllers;
using UiPath.Orchestrator.CloudRobots.Events;
using UiPath.Orchestrator.CloudRobots.Model;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Jobs;
using UiPath.Orchestrator.Core.Model.Machine;
using UiPath.Orchestrator.Core.Services.Machines;
using UiPath.Orchestrator.DataContracts;
using Xunit;

namespace Enterprise.Tests.P419;

public class HypervisorControllerTests : IDisposable
{
    private static readonly Guid PoolKey = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");
    private readonly MemoryRepository<UiMachine> _machines = new();
    private readonly MemoryRepository<UiJob> _jobs = new();
    private readonly List<string> _warnings = new();
    private readonly CoreTestHost _host;

    public HypervisorControllerTests()
    {
        _host = new CoreTestHost(ioc => ioc.IocContainer.Register(
            Component.For<IUiPathRepository<UiMachine>>().Instance(_machines),
            Component.For<IUiPathRepository<UiJob>>().Instance(_jobs),
            Component.For<IAutoScaleShutdownCandidatesCache>().ImplementedBy<AutoScaleShutdownCandidatesCache>(),
            Component.For<IAutoScaleDataAccessor>().ImplementedBy<AutoScaleDataAccessor>()));
        _machines.Insert(new UiMachine { TenantId = 3 });
        _machines.Insert(new UiMachine { TenantId = 3, ExternalPoolKey = PoolKey });
        _jobs.Insert(new UiJob { TenantId = 3, MachineId = 2, State = JobState.Running });
        _jobs.Insert(new UiJob { TenantId = 3, MachineId = 2, State = JobState.Pending });
        _jobs.Insert(new UiJob { TenantId = 3, MachineId = 1, State = JobState.Running });
    }

    public void Dispose() => _host.Dispose();

    private HypervisorController Controller() => new HypervisorController(
        _host.Resolve<IAutoScaleShutdownCandidatesCache>(),
        _host.Resolve<IAutoScaleDataAccessor>(),
        _host.Resolve<MachineManager>(),
        Proxy.Of<IHypervisorEventsHandler>(_ => Task.CompletedTask),
        Proxy.Of<ILogger>(call =>
        {
            _warnings.Add((string)call.Arguments[0]);
            return null;
        }));

    private static HypervisorMaintenanceRequest Request(bool? shutdown, JobStopStrategy strategy, params string[] hosts) => new()
    {
        request = new MaintenanceRequest { PoolKey = PoolKey, HostMachineNames = hosts.ToList(), Shutdown = shutdown, JobStopStrategy = strategy },
    };

    private Dictionary<string, bool> Candidates() =>
        _host.Resolve<ICacheManager>().GetCache<long, Dictionary<string, bool>>(nameof(AutoScaleShutdownCandidatesCache)).GetOrDefault(2);

    [Fact]
    public async Task Maintenance_RecordsThePoolsHostMachines_AndKillsItsRunningJobs()
    {
        await Controller().RequestHypervisorMaintenance(Request(null, JobStopStrategy.Kill, "host-a", "host-b"));

        Assert.Equal(new Dictionary<string, bool> { ["host-a"] = true, ["host-b"] = true }, Candidates());
        Assert.Equal(new[] { JobState.Terminating, JobState.Pending, JobState.Running }, _jobs.Rows.Select(job => job.State));
    }

    [Fact]
    public async Task Maintenance_WithoutKill_LeavesTheJobs_AndAnExplicitNoShutdownIsKept()
    {
        await Controller().RequestHypervisorMaintenance(Request(true, JobStopStrategy.None, "host-a"));
        await Controller().RequestHypervisorMaintenance(Request(false, JobStopStrategy.None, "host-b"));

        Assert.Equal(new Dictionary<string, bool> { ["host-a"] = true, ["host-b"] = false }, Candidates());
        Assert.Equal(new[] { JobState.Running, JobState.Pending, JobState.Running }, _jobs.Rows.Select(job => job.State));
    }

    [Fact]
    public async Task Maintenance_OfAnUnknownPool_IsLoggedAndIgnored()
    {
        var request = Request(null, JobStopStrategy.Kill, "host-a");
        request.request.PoolKey = Guid.NewGuid();

        await Controller().RequestHypervisorMaintenance(request);

        Assert.Equal($"Cloud pool {request.request.PoolKey} not found", Assert.Single(_warnings));
        Assert.Null(Candidates());
        Assert.DoesNotContain(JobState.Terminating, _jobs.Rows.Select(job => job.State));
    }
}
