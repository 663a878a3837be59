/*
 * Exposes internal endpoints that hypervisor callers use on cloud pools. Each endpoint resolves
 * the pool's machine record by its external pool key before acting, and an unknown key only logs a
 * warning and returns. The maintenance endpoint records the listed host machines in the
 * shutdown-candidates cache. For the Kill strategy, it then stops the jobs running on the pool's
 * machine. A private helper raises a pool change event for a pool found the same way, but it has
 * no route.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Abp.Application.Features;
using Abp.Domain.Uow;
using UiPath.Orchestrator.CloudRobots.AutoScale;
using UiPath.Orchestrator.CloudRobots.Events;
using UiPath.Orchestrator.CloudRobots.Model;
using UiPath.Orchestrator.Core.Model.Machine;
using UiPath.Orchestrator.Core.Services.Machines;
using UiPath.Orchestrator.Web.Common.Attributes;
using UiPath.Orchestrator.Web.Common.Controllers;
using UiPath.Orchestrator.Web.Common.Authorization;
using Castle.Core.Logging;
using Swashbuckle.AspNetCore.Annotations;

namespace UiPath.Orchestrator.CloudRobots.Controllers
{
    /// <summary>
    /// Internal hypervisor endpoints, not for public use.
    /// </summary>
    [RequiresFeature("Features.CloudRobots.Enabled")]
    [OAuthAuthorize("OR.Monitoring", "OR.Hypervisor")]
    [InternalApi]
    public class HypervisorController : BaseODataController
    {
        /// <summary>
        /// Used here only to record maintenance requests for a pool's host machines, keyed by the
        /// pool machine's id.
        /// </summary>
        private readonly IAutoScaleShutdownCandidatesCache _cache;
        private readonly IAutoScaleDataAccessor _autoScaleDataAccessor;
        private readonly MachineManager _machineManager;
        private readonly IHypervisorEventsHandler _hypervisorEventsHandler;
        private readonly ILogger _logger;

        /// <summary>
        /// Constructor
        /// </summary>
        public HypervisorController(
            IAutoScaleShutdownCandidatesCache cache,
            IAutoScaleDataAccessor autoScaleDataAccessor,
            MachineManager machineManager,
            IHypervisorEventsHandler hypervisorEventsHandler,
            ILogger logger)
        {
            _cache = cache;
            _autoScaleDataAccessor = autoScaleDataAccessor;
            _machineManager = machineManager;
            _hypervisorEventsHandler = hypervisorEventsHandler;
            _logger = logger;
        }

        /// <summary>
        /// Requests maintenance for host machines of a cloud pool.
        /// </summary>
        /// <param name="parameters">Maintenance request wrapper</param>
        /// <returns></returns>
        [HttpPost]
        [Permissions("Alerts.Create")]
        [SwaggerResponse(200)]
        [Route("odata/RequestHypervisorMaintenance")]
        [UnitOfWork(isTransactional: false)]
        public async Task RequestHypervisorMaintenance([FromBody] HypervisorMaintenanceRequest parameters)
        {
            // The pool is identified by matching each machine's external pool key against the pool
            // key carried in the request.
            var machine = await _machineManager.GetInstanceAsync(x => x.ExternalPoolKey == parameters.request.PoolKey);

            if (machine == null)
            {
                _logger.Warn($"Cloud pool {parameters.request.PoolKey} not found");
                return;
            }

            // Shutdown counts as requested unless it is explicitly false, so a missing value is
            // passed on as true.
            await _cache.RequestMaintenanceAsync(machine.Id, parameters.request.HostMachineNames, parameters.request.Shutdown != false);

            // Running jobs are killed only for the Kill strategy, and only after the
            // maintenance request has been recorded in the cache.
            if (parameters.request.JobStopStrategy == Hypervisor.Client.Models.JobStopStrategy.Kill)
            {
                // The machine id and tenant id come from the resolved pool record, not from the
                // request body.
                await _autoScaleDataAccessor.KillRunningJobsOnMachineAsync(machine.Id, machine.TenantId);
            }
        }

        /// <summary>
        /// Test method to trigger events on hypervisor.
        /// </summary>
        /// <param name="poolKey">The cloud pool key</param>
        /// <returns></returns>
        private async Task TriggerEventAsync(Guid poolKey)
        {
            var pool = await _machineManager.GetInstanceAsync(x => x.ExternalPoolKey == poolKey);

            if (pool == null)
            {
                _logger.Warn($"Cloud pool {poolKey} not found");
                return;
            }

            // The event carries the tenant and id of the resolved pool record, not the external
            // pool key that was passed in.
            await _hypervisorEventsHandler.TriggerPoolChangeEventAsync(pool.TenantId, pool.Id);
        }
    }
}
