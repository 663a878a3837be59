using System.Threading.Tasks;

namespace UiPath.Orchestrator.CloudRobots.Events
{
    /// <summary>
    /// Sends events about cloud pools to the hypervisor.
    /// </summary>
    public interface IHypervisorEventsHandler
    {
        /// <summary>
        /// Tells the hypervisor that the pool changed.
        /// </summary>
        /// <param name="tenantId">The tenant of the pool.</param>
        /// <param name="poolId">The id of the pool's machine template.</param>
        Task TriggerPoolChangeEventAsync(int tenantId, long poolId);
    }
}
