// Stand-in for the outside hypervisor service: a cloud pool's change, which part 419's hypervisor
// controller reports through IHypervisorEventsHandler, is logged (tenant and pool) and told to no one.
using System.Threading.Tasks;
using Abp.Dependency;
using Castle.Core.Logging;

namespace UiPath.Orchestrator.CloudRobots.Events
{
    public class HypervisorEventsHandler : IHypervisorEventsHandler, ITransientDependency
    {
        public ILogger Logger { get; set; } = NullLogger.Instance;

        /// <inheritdoc/>
        public Task TriggerPoolChangeEventAsync(int tenantId, long poolId)
        {
            Logger.Info($"Cloud pool {poolId} of tenant {tenantId} changed (no hypervisor to tell)");
            return Task.CompletedTask;
        }
    }
}
