/*
 * Internal hooks around a maintenance mode change, each given the new and the previous state.
 */
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core
{
    internal interface IMaintenanceModeChangeInterceptor
    {
        Task OnMaintenanceModeStateChanging(MaintenanceModeState state, MaintenanceModeState previousState);
        Task OnMaintenanceModeStateChanged(MaintenanceModeState state, MaintenanceModeState previousState);
    }
}
