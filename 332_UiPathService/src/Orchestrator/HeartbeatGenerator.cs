using System.Diagnostics;
using UiPath.Service.Core;
using UiPath.Service.Core.Orchestrator;
using UiPath.Service.Core.Persistence;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.Orchestrator.Impl;
using UiPath.Service.Orchestrator.Interfaces;
using UiPath.UpdateService.Client.Api;

namespace UiPath.Service.Orchestrator
{
    /// <summary>
    /// Tells the server that the robot is alive, on the connection's scheduler: once when asked and then
    /// every period until stopped. A server that no longer knows the machine raises DeviceUnknownEvent.
    /// </summary>
    public sealed class HeartbeatGenerator
    {
        public static readonly TimeSpan Period = TimeSpan.FromSeconds(30);

        private readonly IOrchestratorClient _client;
        private readonly TaskScheduler _scheduler;
        private readonly CancellationTokenSource _cts = new();
        private readonly SemaphoreSlim _submitted = new(0);
        private Task _loop;

        public HeartbeatGenerator(IOrchestratorClient client, SignalRProvider signalRProvider, IOrchestratorState orchestratorState,
            IPersistenceBlobManager persistenceBlobManager, IExecutionManager executionManager, IRobotUpdateService robotUpdateService,
            TaskScheduler scheduler, IServerlessController serverlessController, IOrchestratorSettings settings, Guid? serverlessJobId)
        {
            _client = client;
            _scheduler = scheduler;
        }

        public event EventHandler DeviceUnknownEvent;

        /// <summary>
        /// Sends a heartbeat now; the first call starts the periodic ones.
        /// </summary>
        public void SubmitHeartbeat()
        {
            _submitted.Release();
            _loop ??= Task.Factory.StartNew(Loop, _cts.Token, TaskCreationOptions.None, _scheduler).Unwrap();
        }

        private async Task Loop()
        {
            try
            {
                while (true)
                {
                    await _submitted.WaitAsync(Period, _cts.Token);
                    try
                    {
                        if (!await _client.HeartbeatAsync(_cts.Token))
                        {
                            DeviceUnknownEvent?.Invoke(this, EventArgs.Empty);
                            return;
                        }
                    }
                    catch (Exception ex) when (ex is not OperationCanceledException)
                    {
                        Trace.TraceWarning($"Heartbeat failed: {ex.Message}");
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Ends the heartbeats and waits for the one under way; flushing tells that the connection is
        /// flushing before it drops.
        /// </summary>
        public async Task StopAsync(bool flushing)
        {
            _cts.Cancel();
            if (_loop != null)
            {
                await _loop;
            }
        }
    }
}
