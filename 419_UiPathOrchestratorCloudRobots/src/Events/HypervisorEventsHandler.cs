using System.Threading.Tasks;
using Abp.Dependency;
using Castle.Core.Logging;

namespace UiPath.Orchestrator.CloudRobots.Events
{
    /// <summary>
    /// Stand-in for the hypervisor service's events: a pool change is logged (tenant and pool) and
    /// told to no one.
    /// </summary>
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
