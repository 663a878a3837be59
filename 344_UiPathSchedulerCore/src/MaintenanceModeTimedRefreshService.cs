/*
 * Periodically reads the maintenance state from a settings provider and publishes it. It stores
 * the state in a volatile field that GetMaintenanceModeState returns, and pushes it to every
 * change subscriber in turn. An optional interceptor is awaited before and after each update. If
 * the read fails or is cancelled, the previous state stays in place. A null result is treated as
 * no maintenance.
 */
using UiPath.Scheduler.Core.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Extensions;

namespace UiPath.Scheduler.Core
{
    // Call the base service's constructor explicitly!
    public class MaintenanceModeTimedRefreshService : TimedExecutionService
    {
        private readonly IEnumerable<IMaintenanceModeChangeSubscriber> _changeSubscribers;
        private readonly IMaintenanceModeSettingsProvider _maintenanceModeSettingsProvider;

        public MaintenanceModeTimedRefreshService(
            IEnumerable<IMaintenanceModeChangeSubscriber> changeSubscribers,
            IMaintenanceModeSettingsProvider maintenanceModeSettingsProvider,
            TimeSpan maintenanceModeSyncInterval) : base(maintenanceModeSyncInterval)
        {
            _changeSubscribers = changeSubscribers;
            _maintenanceModeSettingsProvider = maintenanceModeSettingsProvider;
            _maintenanceModeState = new MaintenanceModeState();
        }

        /// <summary>
        /// Awaited before and after each update. Unlike the provider call, its exceptions are not
        /// wrapped here.
        /// </summary>
        internal IMaintenanceModeChangeInterceptor Interceptor { get; set; }

        private volatile MaintenanceModeState _maintenanceModeState;

        public virtual MaintenanceModeState GetMaintenanceModeState()
        {
            return _maintenanceModeState;
        }

        protected override async Task OnExecuteCallbackAsync(CancellationToken ct)
        {
            // TryInvokeAsync captures the outcome instead of throwing, and LogErrorIfFailed logs a
            // failure under this service's info.
            var maintenanceModeStateSourceTask =
                _maintenanceModeSettingsProvider.GetMaintenanceModeStateAsync(ct).TryInvokeAsync(ct);

            var getMaintenanceModeResult = await maintenanceModeStateSourceTask.LogErrorIfFailed(
                _logger,
                $"{GetServiceInfo()} failed while invoking GetMaintenanceModeStateAsync");

            // Leaves the last known state untouched, so a provider outage does not switch
            // maintenance off.
            if (!getMaintenanceModeResult.IsCompletedSuccessfully || ct.IsCancellationRequested)
                return;

            // The previous snapshot is captured before the update so that both interceptor calls
            // receive the same pair.
            var previousMaintenanceState = _maintenanceModeState;
            var maintenanceState = getMaintenanceModeResult.Result ?? new MaintenanceModeState();

            if(Interceptor != null)
                await Interceptor.OnMaintenanceModeStateChanging(maintenanceState, previousMaintenanceState);

            await UpdateMaintenanceModeStateAsync(maintenanceState, previousMaintenanceState);

            if (Interceptor != null)
                await Interceptor.OnMaintenanceModeStateChanged(maintenanceState, previousMaintenanceState);
        }

        protected virtual async Task UpdateMaintenanceModeStateAsync(
            MaintenanceModeState maintenanceState,
            MaintenanceModeState previousMaintenanceState)
        {
            // The new state is readable through GetMaintenanceModeState before any subscriber has
            // been notified.
            _maintenanceModeState = maintenanceState;

            // Subscribers are awaited one at a time in enumeration order. If one throws, later
            // ones are not notified and the post-change interceptor call is skipped.
            foreach (var changeSubscriber in _changeSubscribers)
            {
                await changeSubscriber.UpdateMaintenanceModeStateAsync(_maintenanceModeState);
            }
        }

        protected override string GetServiceInfo()
        {
            return this.GetBasicServiceInfo();
        }
    }
}
