/*
 * Public contract for receiving a new maintenance mode state, with optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core
{
    public interface IMaintenanceModeChangeSubscriber
    {
        Task UpdateMaintenanceModeStateAsync(MaintenanceModeState maintenanceModeState, CancellationToken ct = default(CancellationToken));
    }
}
