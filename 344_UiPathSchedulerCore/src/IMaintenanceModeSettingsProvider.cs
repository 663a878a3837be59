/*
 * Asynchronously reads a maintenance mode state; the cancellation token is optional.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core
{
    public interface IMaintenanceModeSettingsProvider
    {
        Task<MaintenanceModeState> GetMaintenanceModeStateAsync(CancellationToken ct = default(CancellationToken));
    }
}
